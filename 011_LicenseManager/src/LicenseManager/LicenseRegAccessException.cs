using System;

namespace LicenseManager
{
    /// <summary>
    /// Exception used to indicate that the license infor could not be 
    /// accessed due to an error.
    /// </summary>
    public sealed class LicenseRegAccessException : ApplicationException
    {
        /// <summary>
        /// Default ctor.
        /// </summary>
        public LicenseRegAccessException()
        {
            
        }

        /// <summary>
        /// ctor.
        /// </summary>
        /// <param name="message">Message that describes the exception.</param>
        /// <param name="innerException">The inner exception</param>
        public LicenseRegAccessException(string message, Exception innerException) :
            base(message, innerException)
        { }
    }
}
