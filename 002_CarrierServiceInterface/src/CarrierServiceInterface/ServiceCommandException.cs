namespace CarrierServiceInterface {
    using System;

    /// <summary>
    /// Thrown when a command to the service fails; the cause is the inner exception.
    /// </summary>
    public sealed class ServiceCommandException : ApplicationException
    {
        public ServiceCommandException(string Message, Exception innerException): 
                base(Message, innerException)
        {
        }
    }
}
