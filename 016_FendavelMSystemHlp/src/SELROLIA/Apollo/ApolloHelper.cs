/*
 * Fetches a status document over HTTP GET, turns it into an ApolloData object and reports each
 * outcome as a SystemErrorCodes value. The three shorter RequestAndParseVolumeData overloads fill
 * in the built-in URL or discard the raw JSON, and all end in the four-argument version. That
 * version sends the request through an HttpSession, checks the reply in a fixed order and hands
 * usable content to ParseJson. ParseJson deserializes with DataContractJsonSerializer and can also
 * be called on its own with stored JSON. The DEBUG_OUT define at the top keeps the Debugout calls
 * in this file compiled in.
 */
#define DEBUG_OUT
using System;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Net;
using System.IO;
using System.Runtime.Serialization.Json;
using Fendavel.MSystemHlp.OS;
using Fendavel.MSystemHlp.Web;

namespace Fendavel.MSystemHlp.SELROLIA.Apollo
{
    public static class ApolloHelper
    {
        const string HTTP_URL = "http://pass.telekom.de/api/service/generic/v1/status";
        const int HTTP_TIMEOUT = 30; // in seconds
        const string HTTP_USER_AGENT = "Online Manager;2.00;Windows Desktop;1280x1024;tab";
        const string HTTP_ACCEPT_LANGUAGE = "de";

        /// <summary>
        /// Always null here, so every request is sent with a null request id.
        /// </summary>
        private static string HttpReqID
        {
            get { return null; }
        }


        public static SystemErrorCodes RequestAndParseVolumeData(out ApolloData data)
        {
            string tmp; // dummy
            return RequestAndParseVolumeData(HTTP_URL, out data, out tmp);
        }

        public static SystemErrorCodes RequestAndParseVolumeData(string HttpUrl, out ApolloData data)
        {
            string tmp; // dummy
            return RequestAndParseVolumeData(HttpUrl, out data, out tmp);
        }

        public static SystemErrorCodes RequestAndParseVolumeData(out ApolloData data, out string json)
        {
            return RequestAndParseVolumeData(HTTP_URL, out data, out json);
        }

        public static SystemErrorCodes RequestAndParseVolumeData(string HttpUrl, out ApolloData data, out string json)
        {
            SystemErrorCodes rc = SystemErrorCodes.SUCCESS;

            // Outputs are set first, so data stays null and json stays empty on every path that
            // does not reach the final branch.
            data = null;
            json = string.Empty;
            System.Net.WebHeaderCollection reqHttpHeaders = new System.Net.WebHeaderCollection();
            reqHttpHeaders.Add("Accept-Language", HTTP_ACCEPT_LANGUAGE);
            // The session is disposed when this block ends, after the reply has been checked and
            // its content taken.
            using (HttpSession session = new HttpSession())
            {
                string reqId = HttpReqID;

                HttpFile httpFile = session.Navigate(
                    HttpRequest.HTTP_VERB.GET,
                    HttpUrl,
                    HTTP_USER_AGENT,
                    reqId,
                    null,
                    null,
                    reqHttpHeaders,
                    HTTP_TIMEOUT,
                    null,
                    true,
                    System.Text.Encoding.UTF8,
                    false
                    );

                // The branches run in order and only the first match applies: a null reply, a
                // protocol error, any other failure code, empty content, an HTML page, and only
                // then parsing.
                if (httpFile == null)
                {
                    Debugout("RequestAndParseVolumeData: unexpected null ref, httpFile");
                    rc = SystemErrorCodes.ERROR_INVALID_FUNCTION;
                }

                // evaluate navigateCode in case of error
                //
                else if (SystemErrorCodes.RPC_S_PROTOCOL_ERROR == httpFile.NavigateCode)
                {
                    rc = httpFile.NavigateCode;
                    Debugout(string.Format("RequestAndParseVolumeData: http request failed with rc = {0}, httpStatus = {1}", rc, httpFile.StatusCode));
                    // A protocol error with HTTP 501 is reported as ERROR_NOT_SUPPORTED; any other
                    // status keeps RPC_S_PROTOCOL_ERROR.
                    if (httpFile.StatusCode == HttpStatusCode.NotImplemented)
                        rc = SystemErrorCodes.ERROR_NOT_SUPPORTED;
                }

                else if (SystemErrorCodes.SUCCESS != httpFile.NavigateCode)
                {
                    rc = httpFile.NavigateCode;
                    Debugout(string.Format("RequestAndParseVolumeData: http request failed with rc = {0}", rc));
                }

                else if (string.IsNullOrEmpty(httpFile.Content))
                {
                    rc = SystemErrorCodes.ERROR_INVALID_DATA;
                    Debugout("RequestAndParseVolumeData: error, no http content returned for request");
                }
                else if (ApolloHelper.IsApolloNotAvailable(httpFile.Content))
                {
                    // An HTML body in place of JSON is treated as the service being unavailable
                    // and gives ERROR_INVALID_STATE, with the body logged.
                    rc = SystemErrorCodes.ERROR_INVALID_STATE;
                    Debugout("RequestAndParseVolumeData: error, apollo is not supported for the current connection type or device");
                    Debugout(string.Format("RequestAndParseVolumeData: error, data {0}", httpFile.Content));
                }
                else
                {
                    // json is assigned before parsing, so the caller still receives the raw text
                    // when ParseJson fails with ERROR_INVALID_DATA and data is null.
                    json = httpFile.Content;
                    rc = ApolloHelper.ParseJson(httpFile.Content, out data);
                }
            }

            return rc;
        }

        /// <summary>
        /// Case-sensitive substring test for the exact tag &lt;html&gt;, so &lt;HTML&gt; or
        /// &lt;html lang=...&gt; does not match; a null argument throws, which is why the caller
        /// checks for empty content first.
        /// </summary>
        public static bool IsApolloNotAvailable(string data)
        {
            return data.Contains("<html>");
        }

        public static SystemErrorCodes ParseJson(string strJsonData, out ApolloData data)
        {
            SystemErrorCodes rc = SystemErrorCodes.SUCCESS;

            data = null;
            // Null or empty input returns ERROR_INVALID_PARAMETER with data null, without calling
            // the serializer.
            if (string.IsNullOrEmpty(strJsonData))
            {
                Debugout("ParseJson: Invalid parameter strJsonData");
                rc = SystemErrorCodes.ERROR_INVALID_PARAMETER;
            }
            else
            {
                // Only ArgumentException and SerializationException are mapped to
                // ERROR_INVALID_DATA with data reset to null; any other exception from the
                // serializer reaches the caller.
                try
                {
                    data = new ApolloData();
                    // The string is encoded to UTF-8 bytes because the serializer reads from a
                    // stream, not from a string.
                    using (MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(strJsonData)))
                    {
                        DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ApolloData));
                        data = (ApolloData)serializer.ReadObject(ms);
                    }
                }
                catch (ArgumentException ex)
                {
                    Debugout(string.Format("ParseJson: exception {0}", ex));
                    data = null;
                    rc = SystemErrorCodes.ERROR_INVALID_DATA;
                }
                catch (System.Runtime.Serialization.SerializationException excep)
                {
                    Debugout(string.Format("ParseJson: exception {0}", excep));
                    data = null;
                    rc = SystemErrorCodes.ERROR_INVALID_DATA;
                }
            }
            return rc;
        }



        //
        // output helper
        //
        [Conditional("DEBUG_OUT")]
        private static void Debugout(string str)
        {
            OutputHelper.WriteLine("Apollo: ApolloHelper: " + str);
        }

    }
}
