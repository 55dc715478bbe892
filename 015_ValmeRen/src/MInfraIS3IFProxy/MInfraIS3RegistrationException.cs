using System;
using MInfraIS3IF;

namespace ValmeRen.MInfraIS3IFProxy
{
    /// <summary>
    /// Thrown when the MInfraIS3 service refuses the registration; carries the service's answer.
    /// </summary>
    public sealed class MInfraIS3RegistrationException : ApplicationException
    {
        public MInfraIS3RegistrationException(string message, ClientRegisterReturn registerReturn)
            : base(message)
        {
            RegisterReturn = registerReturn;
        }

        public ClientRegisterReturn RegisterReturn { get; private set; }
    }
}
