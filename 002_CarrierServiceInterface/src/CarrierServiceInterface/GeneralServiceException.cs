/*
 * Defines an exception that pairs a message and optional inner exception with a CommonReturn
 * value, exposed read-only as CommonRet.
 */
namespace CarrierServiceInterface {
    using System;
    using Fendavel.MInfraIS2;
    
    public sealed class GeneralServiceException : ApplicationException
    {
        private CommonReturn commonReturn;
        
        public GeneralServiceException(CommonReturn cR, string Message): 
                base(Message)
        {
            this.CommonRet = cR;
        }
        
        public GeneralServiceException(CommonReturn cR, string Message, Exception innerException): 
                base(Message, innerException)
        {
            this.CommonRet = cR;
        }
        
        public CommonReturn CommonRet
        {
            get
            {
                return this.commonReturn;
            }
            // Only the constructors assign this, so CommonRet keeps the value given at
            // construction.
            private set
            {
                this.commonReturn = value;
            }
        }
    }
}
