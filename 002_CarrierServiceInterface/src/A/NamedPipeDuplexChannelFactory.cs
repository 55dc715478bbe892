/*
 * Builds WCF duplex channels to a named-pipe endpoint whose address is derived from the contract
 * type TChannel. Each constructor records one callback source (a callback object, an
 * InstanceContext or a callback type) and then calls Initialize. Initialize fixes the binding and
 * endpoint address that every channel-creating method shares. CreateDuplexChannel chooses among
 * the recorded callback sources, while the CreateChannelWithCallback overloads take a callback on
 * each call and reuse the same binding and address.
 */
namespace A {
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using MCommon.MInfraIS2;
    
    internal sealed class NamedPipeDuplexChannelFactory<TChannel,  TReserved, TCallback> : DuplexChannelFactory<TChannel>
    {
        private NetNamedPipeBinding binding;
        private EndpointAddress endpointAddress;
        private Object callbackObject;
        private InstanceContext callbackInstance;
        private Type callbackType;
        
        public NamedPipeDuplexChannelFactory(TCallback callback): 
                base(callback)
        {
            this.callbackObject = callback;
            this.Initialize();
        }
        
        public NamedPipeDuplexChannelFactory(InstanceContext callbackInstance): 
                base(callbackInstance)
        {
            this.callbackInstance = callbackInstance;
            this.Initialize();
        }
        
        public NamedPipeDuplexChannelFactory(Type callbackType): 
                base(callbackType)
        {
            this.callbackType = callbackType;
            this.Initialize();
        }
        
        public NamedPipeDuplexChannelFactory(TCallback callback, Binding binding): 
                base(callback, binding)
        {
            this.callbackObject = callback;
            this.Initialize();
        }
        
        private void Initialize()
        {
            // The as cast leaves binding null when ABC.NamedPipeBinding is not a
            // NetNamedPipeBinding.
            this.binding = (ABC.NamedPipeBinding as NetNamedPipeBinding);
            // The address is ABC.BaseAddress, then YP.A(1015), then the full name of TChannel, so
            // each contract type gets its own endpoint.
            string address = (ABC.BaseAddress.ToString() + (YP.A(1015) + typeof(TChannel).ToString()));
            this.endpointAddress = new EndpointAddress(address);
        }
        
        public TChannel CreateDuplexChannel()
        {
            // The callback object is checked first and the InstanceContext second. If neither was
            // stored, a fresh callback is created from callbackType on every call, and that needs
            // a constructor Activator can call without arguments.
            if ((this.callbackObject != null)) {
                return this.CreateChannel(this.endpointAddress);
            }
            else {
                if ((this.callbackInstance != null)) {
                    return DuplexChannelFactory<TChannel>.CreateChannel(this.callbackInstance, this.binding, this.endpointAddress);
                }
            }
            return DuplexChannelFactory<TChannel>.CreateChannel(new InstanceContext(Activator.CreateInstance(this.callbackType)), this.binding, this.endpointAddress);
        }
        
        public TChannel CreateChannelWithCallback(TCallback callback)
        {
            return DuplexChannelFactory<TChannel>.CreateChannel(callback, this.binding, this.endpointAddress);
        }
        
        public TChannel CreateChannelWithCallback(InstanceContext callbackInstance)
        {
            return DuplexChannelFactory<TChannel>.CreateChannel(callbackInstance, this.binding, this.endpointAddress);
        }
    }
}
