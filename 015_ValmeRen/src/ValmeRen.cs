using System;
using System.ServiceModel;
using ValmeRen.MInfraIS3IFProxy;
using ValmeRen.UserModeAgent;
using MInfraIS3IF;
using MInfraIS3IF.Info;
using Fendavel.CommonUtils;

#region ValmeRen namespace
namespace ValmeRen.Proxy
{
    /// <summary>
    /// Groups the event, list and control interfaces behind one object; all three are fixed at
    /// construction and never replaced afterwards.
    /// </summary>
    public sealed class ValmeRen : IValmeRen
    {
        #region Constructor
        public ValmeRen(Guid g, IMInfraIS3Events dispatcher, IMInfraIS3GetMIOLists getter, IMInfraIS3Control control)
        {
            // Fails fast on a null interface so the getters never hand out null; the Guid is not
            // checked or stored.
            ParameterTester.TestObjectArgumentsOnNull(dispatcher, getter, control);

            this.MInfraIS3Events = dispatcher;
            this.MInfraIS3Lists = getter;
            this.MInfraIS3Control = control;
        }
        #endregion Constructor

        #region Props

        public IMInfraIS3Events MInfraIS3Events
        {
            get;
            private set;
        }

        public IMInfraIS3GetMIOLists MInfraIS3Lists
        {
            get;
            private set;
        }

        public IMInfraIS3Control MInfraIS3Control
        {
            get;
            private set;
        }

        #endregion Props
    }
}
#endregion ValmeRen namespace
