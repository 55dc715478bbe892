namespace Fendavel.MSystemHlp.Mbn
{
    public class MbnSubscription
    {
        /// <summary>
        /// Integrated Circuit Card Identifier (ICCID)
        /// </summary>
        public string SimIccID;

        /// <summary>
        /// MN or MIN (CDMA)
        /// </summary>
        public string SubscriberID;

        /// <summary>
        /// List of one or more telephone numbers associated with a subscriber connection
        /// </summary>
        public string[] TelephoneNumbers;

        /// <summary>
        /// Numbers are appended with a zero-based index, e.g. two numbers give "Telnummer[0]
        /// [a]Telnummer[1] [b]". A null array adds nothing.
        /// </summary>
        public override string ToString()
        {
            string ret = string.Format(" SimIccID:[{0}], SubscriberID:[{1}]", SimIccID, SubscriberID);

            if (TelephoneNumbers != null)
            {
                for (int i = 0; i < TelephoneNumbers.Length; i++)
                {
                    ret += string.Format("Telnummer[{0}] [{1}]", i, TelephoneNumbers[i]);
                }
            }
            return ret;
        }
    }
}
