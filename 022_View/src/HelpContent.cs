/*
 * Loads a resource dictionary from a URI and serves help pages from it: pages are looked up by key
 * as FlowDocuments, and a sorted description list is built from the entries whose keys end in the
 * description suffix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using Interfaces;

namespace View {

    /// <summary>
    /// Reads the pages for about section.
    /// </summary>
    public sealed class HelpContent : IHelpContent {


        private const String DescriptionPostfix = "-Description";

        /// <summary>
        /// Resource dictionaries must contain the complete help content.
        /// </summary>
        private ResourceDictionary mHelpResourceDictionary;

        /// <summary>
        /// Assigning Source loads the dictionary at once, so a bad URI fails here in the
        /// constructor rather than at lookup.
        /// </summary>
        public HelpContent(Uri uri) {
            mHelpResourceDictionary = new ResourceDictionary();
            mHelpResourceDictionary.Source = uri;
        }

        /// <summary>
        /// Returns null when the key is absent or its value is not a FlowDocument.
        /// </summary>
        public FlowDocument GetFlowDocument(String key) {
            return mHelpResourceDictionary[key] as FlowDocument;
        }

        public IList<HelpContentDescription> GetDescriptions() {
            List<HelpContentDescription> descriptions = new List<HelpContentDescription>();
            var keydescriptions =
                    from key in mHelpResourceDictionary.Keys.Cast<String>()
                    where key.EndsWith(DescriptionPostfix)
                    orderby key ascending
                    select key;
            foreach (var key in keydescriptions) {
                string description = mHelpResourceDictionary[key] as string;
                // Strips the suffix to get the title key, so Intro-Description gives Intro; a
                // value that is not a string leaves the description null.
                string titleKey = key.Substring(0, key.Length - DescriptionPostfix.Length);
                HelpContentDescription helpDescr = new HelpContentDescription(titleKey, description);
                descriptions.Add(helpDescr);
            }

            return descriptions;
        }
    }
}
