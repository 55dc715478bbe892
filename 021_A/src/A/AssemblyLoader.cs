using System;
using System.IO;
using System.Reflection;

namespace A
{
    internal sealed class AssemblyLoader
    {
        static readonly Assembly embeddedAssembly;

        /// <summary>
        /// The embedded assembly is the manifest resource named exactly like this assembly. It is
        /// loaded once here; if there is none, it stays null.
        /// </summary>
        static AssemblyLoader()
        {
            if (embeddedAssembly != null) return;
 
            Assembly executing = Assembly.GetExecutingAssembly();
            string   name      = executing.GetName().Name;

            foreach (string resourceName in executing.GetManifestResourceNames())
            {
                if (name != resourceName) continue;

                Stream stream = executing.GetManifestResourceStream(name);
                byte[] data   = AG.A(stream);

                embeddedAssembly = Assembly.Load(data);

                break;
            }
        }

        internal static void Register()
        {
            AppDomain.CurrentDomain.ResourceResolve += OnResourceResolve;
        }

        /// <summary>
        /// A resource request is answered with the embedded assembly only if it contains a resource
        /// with that exact name. Otherwise null is returned, letting other resolvers try.
        /// </summary>
        static Assembly OnResourceResolve(object sender, ResolveEventArgs args)
        {
            if (embeddedAssembly != null)
            {
                foreach (string resourceName in embeddedAssembly.GetManifestResourceNames())
                {
                    if (resourceName != args.Name) continue;

                    return embeddedAssembly;
                }

                return null;
            }

            return embeddedAssembly;
        }

        public AssemblyLoader()
        {
        }
    }
}
