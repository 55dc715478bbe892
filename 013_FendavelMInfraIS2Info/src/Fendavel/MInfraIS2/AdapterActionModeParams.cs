/*
 * Holds an adapter scan action and an IP-MAC scan limit, and converts them to and from the text
 * form "Action::Count".
 */
using System;
using System.Runtime.Serialization;
using System.Text;

namespace Fendavel.MInfraIS2
{
    /// <summary>
    /// Only preconfigured values accepted. <no preset>::<no preset>
    ///   ScanAll => Do real scans.
    ///       '::<integer>' -> maximum IP-MAC tuples to scan, 0 -> no data scans
    /// </summary>
    [DataContract]
    public class AdapterActionModeParams
    {
        [DataMember(Order=1)]
        public ActionMode Action { get; set; }
        [DataMember(Order=2)]
        public int MaxIPMacScans { get; set; }

        /// <summary>
        /// The default is ScanAll with a limit of 1.
        /// </summary>
        public AdapterActionModeParams()
        {
            Action = ActionMode.ScanAll;
            MaxIPMacScans = 1;
        }
        
        /// <summary>
        /// For example, "ScanAll::5" gives ScanAll and 5. Text without "::" leaves part[1] missing
        /// and throws, and an unknown action name makes Enum.Parse throw.
        /// </summary>
        public AdapterActionModeParams(string Param)
        {
            string[] sep = new string[] {"::"};
            string [] part = Param.Split(sep, 2, StringSplitOptions.None);
            Action = (ActionMode)Enum.Parse(typeof(ActionMode), part[0]);
            MaxIPMacScans = Convert.ToInt32(part[1]);
        }
        /// <summary>
        /// The output uses the same "Action::Count" form that the string constructor parses.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Action.ToString());
            sb.Append("::");
            sb.Append(MaxIPMacScans.ToString());

            return (sb.ToString());
        }
    }
}
