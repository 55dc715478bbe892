using System;
using System.Linq;
using System.Text;
using System.ServiceModel;
using System.ServiceModel.Channels;
using MInfraIS3IF;

namespace ValmeRen.UserModeAgent
{
    /// <summary>
    /// Duplex factory whose endpoint address is the base address of the chosen binding followed by
    /// "/" and the full type name of the contract.
    /// </summary>
    sealed class ServiceChannelFactory<WhatToCreate, InstanceContextType, ServiceHostType> : DuplexChannelFactory<WhatToCreate>
    {
        private Binding bind;
        private EndpointAddress epAddr;

        private object obj;
        private InstanceContext ic;
        private Type t;

        private ABC.BindingType bt;

        public ServiceChannelFactory(ServiceHostType sh, ABC.BindingType bt)
            : base(sh)
        {
            // The host object becomes the callback instance for every parameterless CreateChannel
            // call.
            this.obj = sh;

            SharedInitializer(bt);
        }

        void SharedInitializer(ABC.BindingType bt)
        {
            StringBuilder sb = new StringBuilder();

            // Any binding type other than these two leaves bind null and the address holding only
            // the type name.
            switch (bt)
            {
                case ABC.BindingType.NetNamedPipe:
                    sb.Append(ABC.NamedPipeBaseAddress.ToString());
                    bind = ABC.NamedPipeBinding;
                    break;
                case ABC.BindingType.NetTcp:
                    sb.AppendFormat(ABC.TCPBaseAddress, ABC.TCPPort1);
                    bind = ABC.TcpBinding;
                    break;
            }

            this.bt = bt;

            sb.AppendFormat("/{0}", typeof(WhatToCreate).ToString());
            epAddr = new EndpointAddress(sb.ToString());
        }

        /// <summary>
        /// Rebuilds the address per call; over TCP, i selects port 2 or 3, and any other value
        /// leaves the address without a base.
        /// </summary>
        public WhatToCreate CreateChannel(int i)
        {
            StringBuilder sb = new StringBuilder();

            switch (bt)
            {
                case ABC.BindingType.NetNamedPipe:
                    sb.Append(ABC.NamedPipeBaseAddress.ToString());
                    break;
                case ABC.BindingType.NetTcp:
                    switch (i)
                    {
                        case 2:
                            sb.AppendFormat(ABC.TCPBaseAddress, ABC.TCPPort2);
                            break;
                        case 3:
                            sb.AppendFormat(ABC.TCPBaseAddress, ABC.TCPPort3);
                            break;
                    }
                    break;
            }

            sb.AppendFormat("/{0}", typeof(WhatToCreate).ToString());
            // Overwrites the shared address, so later parameterless calls reuse the last port
            // chosen here.
            epAddr = new EndpointAddress(sb.ToString());

            return CreateChannel();
        }

        /// <summary>
        /// Picks the callback source in order: the host object, then the instance context, then the
        /// type.
        /// </summary>
        public WhatToCreate CreateChannel()
        {
            if (obj != null)
            {
                return CreateChannel(obj, bind, epAddr);
            }
            else if (ic != null)
            {
                return CreateChannel(ic, bind, epAddr);
            }

            return CreateChannel((object)t, bind, epAddr);
        }

        public WhatToCreate CreateChannel(ServiceHostType sht)
        {
            return CreateChannel((object)sht, bind, epAddr);
        }

        public WhatToCreate CreateChannel(InstanceContext ic)
        {
            return CreateChannel(ic, bind, epAddr);
        }
    }
}
