/*
 * Returns help text as a FlowDocument looked up by key, and lists the help descriptions.
 */
using System.Collections.Generic;
using System.Windows.Documents;

namespace Interfaces
{
    public interface IHelpContent
    {
        FlowDocument GetFlowDocument(string key);
        IList<HelpContentDescription> GetDescriptions();        

    }
}
