/*
 * Defines an exception that carries a ClientRegisterReturn value alongside its message and
 * optional inner exception, so a catcher can read the registration result.
 */
namespace CarrierServiceInterface {
    using System;
    using Fendavel.MInfraIS2;
    
    public sealed class ClientRegisterException : ApplicationException
    {
        private ClientRegisterReturn registerReturn;
        
        public ClientRegisterException(ClientRegisterReturn rr, string Message): 
                base(Message)
        {
            this.RegisterReturn = rr;
        }
        
        public ClientRegisterException(ClientRegisterReturn rr, string Message, Exception innerException): 
                base(Message, innerException)
        {
            this.RegisterReturn = rr;
        }
        
        public ClientRegisterReturn RegisterReturn
        {
            get
            {
                return this.registerReturn;
            }
            // The setter is private, so the value given to a constructor cannot be changed
            // afterwards.
            private set
            {
                this.registerReturn = value;
            }
        }
    }
}
