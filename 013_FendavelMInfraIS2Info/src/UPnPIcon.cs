/*
 * Describes one UPnP device icon: its URL, MIME type, dimensions and depth, local path and
 * download error code. The URL identifies the icon for DBEqual, and Merge updates every other
 * field from a newer copy, returning a nonzero mask if any of them changed.
 */
using System;
using System.Text;
using System.ServiceModel;
using System.Runtime.Serialization;
using Fendavel.MSystemHlp.OS;

namespace Fendavel.MInfraIS2.Info
{
	[System.Serializable()]
	[DataContract()]
	public class UPnPIcon : IDBHelper<UPnPIcon>
	{
	    /// <summary>
	    /// The match key that DBEqual uses; Merge leaves it unchanged.
	    /// </summary>
	    [DataMember(Order = 1)]
        public string URL { get; set; }

        [DataMember(Order = 2)]
        public string MimeType { get; set; }

        [DataMember(Order = 3)]
        public int Width { get; set; }

        [DataMember(Order = 4)]
        public int Height { get; set; }

        [DataMember(Order = 5)]
        public int Depth { get; set; }

        [DataMember(Order = 6)]
        public string LocalPath { get; set; }

        [DataMember(Order = 7)]
        public SystemErrorCodes DownloadError { get; set; }

        public UPnPIcon()
        { }

        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            s.Append("URL: " + this.URL);
            s.Append(" MimeType: " + this.MimeType);
            // Height is printed before width, so an icon 32 wide and 48 high prints as "Size:
            // 48x32".
            s.Append(" Size: " + this.Height + "x" + this.Width);
            s.Append(" Depth: " + this.Depth);
            s.Append(" Path: " + this.LocalPath);
            s.Append(" ec: " + this.DownloadError);
            return s.ToString();
        }

        /// <summary>
        /// Both URLs null counts as equal, exactly one null counts as unequal, and otherwise the
        /// URLs are compared ordinally, ignoring case; source must not be null.
        /// </summary>
        public bool DBEqual(UPnPIcon source)
        {
            if (this.URL == null && source.URL == null)
                return true;
            if (this.URL != null && source.URL == null)
                return false;
            if (this.URL == null && source.URL != null)
                return false;

            return this.URL.Equals(source.URL, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Merge den Inhalt eines existierenden Objektes mit einem aktuellen:
        /// </summary>
        /// <param name="source">this == target (oder besser 'base'); source == update
        /// </param>
        public int Merge(UPnPIcon source)
        {
            // All fields except URL are merged, the enum-typed DownloadError included, and each
            // can add bits to the mask.
            int changesBitMask = 0;

            this.MimeType = CMIOB_BaseOb.MergeStrings(this.MimeType, source.MimeType, ref changesBitMask);
            this.Width = CMIOB_BaseOb.Merge4ToString<int>(this.Width, source.Width, ref changesBitMask);
            this.Height = CMIOB_BaseOb.Merge4ToString<int>(this.Height, source.Height, ref changesBitMask);
            this.Depth = CMIOB_BaseOb.Merge4ToString<int>(this.Depth, source.Depth, ref changesBitMask);
            this.LocalPath = CMIOB_BaseOb.MergeStrings(this.LocalPath, source.LocalPath, ref changesBitMask);
            this.DownloadError = CMIOB_BaseOb.Merge4ToString<SystemErrorCodes>(this.DownloadError, source.DownloadError, ref changesBitMask);
            return changesBitMask;
        }

    }
}
