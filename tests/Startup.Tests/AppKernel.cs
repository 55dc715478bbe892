using System;
using System.IO;
using System.Linq;
using Fendavel.CommonUtils;
using Interfaces;
using Ninject;
using Shared.Tests;

namespace Startup.Tests
{
    /// <summary>
    /// The kernel App builds: TestModule and App's own bindings below the view, with App's scope.
    /// </summary>
    internal static class AppKernel
    {
        internal sealed class Scope : Ninject.Infrastructure.Disposal.INotifyWhenDisposed
        {
            public bool IsDisposed { get; private set; }
            public event EventHandler Disposed;
            public void Dispose()
            {
                IsDisposed = true;
                if (Disposed != null)
                {
                    Disposed(this, null);
                }
            }
        }

        public static IKernel Create(Scope scope, ITraceFactory trace)
        {
            IKernel kernel = new StandardKernel(new NinjectSettings(), new CoCPit.TestModule(scope, trace));
            // as App binds them
            kernel.Bind<IUpdateManager>().ToMethod((context) => kernel.Get<UpdateManager.UpdateManager>());
            kernel.Bind<INotificationSystem>().ToMethod((context) => kernel.Get<UpdateManager.UpdateManager>());
            kernel.Bind<CarrierServiceInterface.IServiceInterfaceFactory>().ToMethod((context) => CarrierServiceInterface.ServiceInterfaceFactory.CreateServiceInterfaceFactory(trace));
            kernel.Bind<ValmeRen.IValmeRenFactory>().ToMethod((context) => ValmeRen.ValmeRenFactory.CreateValmeRenFactory(trace));
            kernel.Bind<DoWithLambdaCatch>().ToMethod((context) => LambdaCatchCreator.CreateTraceCatcher(trace.GetDebugTracer()));
            return kernel;
        }

        /// <summary>
        /// The program's utilities, with its own and its data folder (Windows paths, and no entry
        /// assembly under the test runner) in a folder of the test, and the GUI dispatcher calls run at once.
        /// </summary>
        public static void UseFolder(IKernel kernel, string folder)
        {
            IUtilities utils = new Utilities.Utilities(new EmptyTraceFactory(), null);
            var inFolder = new Fake<IUtilities>();
            foreach (var method in typeof(IUtilities).GetMethods().Where(m => !m.IsGenericMethod))
            {
                inFolder.On(method.Name, a => typeof(IUtilities).GetMethods().First(m => m.Name == method.Name && m.GetParameters().Length == a.Length).Invoke(utils, a));
            }
            foreach (string name in new[] { "GetFullProgrammDataPath", "GetPersistentProgrammDataPath", "GetFullProgrammExecutionPath" })
            {
                inFolder.On(name, a => Path.Combine(folder, (string)a[0] ?? ""));
            }
            // no GUI dispatcher here: its calls run at once
            inFolder.On("DoOnGuiDispatcher", a => ((Delegate)a[a.Length - 1]).DynamicInvoke())
                .On("DoSynchronouslyOnGuiDispatcher", a => ((Delegate)a[0]).DynamicInvoke());
            kernel.Rebind<IUtilities>().ToConstant(inFolder.Object);
        }
    }
}
