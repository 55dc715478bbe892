/*
 * Records what an HTTP probe of a device returned: the detected device type, the request result,
 * and the start page title, content and content type. It also merges a newer probe result into a
 * stored one while counting changes.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;


namespace Fendavel.MInfraIS2.Info
{
    [Serializable()]
    [DataContract]
    public class HttpInfo
    {
        [DataMember(Order = 1)]
        public HTTPDeviceType Device { get; set; }
        [DataMember(Order = 2)]
        public HttpReqResult ReqResult { get; set; }
        [DataMember(Order = 3)]
        public string StartPageTitle { get; set; }//Title inside the StartPageContent
        [DataMember(Order = 4)]
        public string StartPageContent { get; set; }//format is html
        [DataMember(Order = 5)]
        public string StartPageContentType { get; set; }

        public HttpInfo() { }


        public override string ToString()
        {
            // Shows the device type followed by the page title in angle brackets, or by the
            // request result when no title was captured. For example, title "Login" gives the
            // device text, then " : <Login>".
            return this.Device.ToString() + " : " + (String.IsNullOrEmpty(this.StartPageTitle) ? this.ReqResult.ToString() : "<" + this.StartPageTitle + ">");
        }

        /// <summary>
        /// Merges every field through the shared helpers into a local counter. A positive total is
        /// added to ChangesBitMask and makes the method return true. source must not be null.
        /// </summary>
        public bool merge_HttpInfo(HttpInfo source, ref int ChangesBitMask)
        {
            bool ret = false;
            int changes = 0;


            Device = CMIOB_BaseOb.Merge4ToString<HTTPDeviceType>(this.Device, source.Device, ref changes);
            ReqResult =CMIOB_BaseOb.Merge4ToString<HttpReqResult>(this.ReqResult, source.ReqResult, ref changes);
            StartPageTitle = CMIOB_BaseOb.MergeStrings(this.StartPageTitle, source.StartPageTitle, ref changes);
            StartPageContent= CMIOB_BaseOb.MergeStrings(this.StartPageContent, source.StartPageContent, ref changes);
            StartPageContentType = CMIOB_BaseOb.MergeStrings(this.StartPageContentType, source.StartPageContentType, ref changes);

            //Set Return Values
            if (changes > 0)
            {
                ChangesBitMask += changes;
                ret = true;
            }

            return ret;
        }
    }


}
