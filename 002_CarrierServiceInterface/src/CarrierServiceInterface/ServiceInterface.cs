/*
 * Groups three collaborators (an event dispatcher, a list getter and a service control object)
 * behind one object that is built with a Guid identity. The constructor passes the arguments to a
 * null check and requires all three to match its identifier before storing them. Afterwards they
 * are exposed through properties with private setters. Disposing the wrapper disposes only the
 * control object.
 */
namespace CarrierServiceInterface {
    using System;
    using Fendavel.CommonUtils;
    using MCommon;
    
    public sealed class ServiceInterface : CompareIdentifier, IIdentifier, IServiceInterface, System.IDisposable
    {
        private volatile bool disposed;
        
        private IServiceEvents serviceEvents;
        
        private IGetCMIOBLists lists;
        
        private IServiceControl control;
        
        public ServiceInterface(Guid g, IServiceEvents dispatcher, IGetCMIOBLists getter, IServiceControl control): 
                base(g)
        {
            ParameterTester.TestObjectArgumentsOnNull(new Object[] {
                        dispatcher,
                        getter,
                        control});
            // HasSameIdentifier, inherited from CompareIdentifier, must succeed for all three
            // objects. A single mismatch throws ArgumentException before any property is assigned.
            if (((this.HasSameIdentifier(dispatcher) 
                        && (this.HasSameIdentifier(getter) 
                        && this.HasSameIdentifier(control))) == false)) {
                throw new ArgumentException(global::A.YP.A(1018));
            }
            this.ServiceEvents = dispatcher;
            this.Lists = getter;
            this.Control = control;
        }
        
        public IServiceEvents ServiceEvents
        {
            get
            {
                return this.serviceEvents;
            }
            private set
            {
                this.serviceEvents = value;
            }
        }
        
        public IGetCMIOBLists Lists
        {
            get
            {
                return this.lists;
            }
            private set
            {
                this.lists = value;
            }
        }
        
        public IServiceControl Control
        {
            get
            {
                return this.control;
            }
            private set
            {
                this.control = value;
            }
        }
        
        public void Dispose()
        {
            // The flag makes repeated Dispose calls return early, so Control is disposed once when
            // the calls come one after another.
            if ((this.disposed == true)) {
                return;
            }
            this.disposed = true;
            System.GC.SuppressFinalize(this);
            this.Control.Dispose();
        }
    }
}
