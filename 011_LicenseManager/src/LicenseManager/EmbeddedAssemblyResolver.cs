/*
 * Supplies manifest resources from an assembly carried inside this one. The static constructor
 * decodes the resource named exactly like the executing assembly and loads it. Register then hooks
 * the app domain's ResourceResolve event so that failed resource lookups can be answered from that
 * assembly.
 */
using System;
using System.IO;
using System.Reflection;

namespace LicenseManager
{
	internal sealed class EmbeddedAssemblyResolver
	{
		public EmbeddedAssemblyResolver()
		{
		}

		static EmbeddedAssemblyResolver()
		{
			Assembly executing = Assembly.GetExecutingAssembly();
			string assemblyName = executing.GetName().Name;
			foreach (string resourceName in executing.GetManifestResourceNames())
			{
				if (assemblyName == resourceName)
				{
					Stream stream = executing.GetManifestResourceStream(assemblyName);
					embeddedAssembly = Assembly.Load(ResourceDecoder.Decode(stream));
					return;
				}
			}
		}

		internal static void Register()
		{
			AppDomain.CurrentDomain.ResourceResolve += new ResolveEventHandler(Resolve);
		}

		/// <summary>
		/// Returns the embedded assembly only when it holds a resource with exactly the requested
		/// name. Otherwise, or when nothing was loaded, it returns null and resolution fails as
		/// normal.
		/// </summary>
		private static Assembly Resolve(object sender, ResolveEventArgs args)
		{
			if (embeddedAssembly == null)
			{
				return null;
			}
			foreach (string resourceName in embeddedAssembly.GetManifestResourceNames())
			{
				if (resourceName == args.Name)
				{
					return embeddedAssembly;
				}
			}
			return null;
		}

		private static readonly Assembly embeddedAssembly;
	}
}
