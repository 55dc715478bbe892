using System;
using System.IO;
using System.Reflection;

namespace Utilities.Internal
{
	/// <summary>
	/// Serves resource lookups from an assembly stored in this assembly's manifest under the
	/// assembly's own simple name.
	/// </summary>
	internal sealed class ResourceResolver
	{
		private static readonly System.Reflection.Assembly embeddedAssembly;

		/// <summary>
		/// Runs once per AppDomain. If no manifest resource matches the name, embeddedAssembly
		/// stays null and every lookup returns null.
		/// </summary>
		static ResourceResolver()
		{
			if (ResourceResolver.embeddedAssembly == null)
			{
				System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
				string name = executingAssembly.GetName().Name;
				string[] manifestResourceNames = executingAssembly.GetManifestResourceNames();
				int index = 0;
				while (index < manifestResourceNames.Length)
				{
					string resourceName = manifestResourceNames[index];
					if (name == resourceName)
					{
						Stream manifestResourceStream = executingAssembly.GetManifestResourceStream(name);
						byte[] buffer = ResourceDecoder.Decode(manifestResourceStream);
						ResourceResolver.embeddedAssembly = System.Reflection.Assembly.Load(buffer);
						break;
					}
					index++;
				}
			}
		}
		public ResourceResolver()
		{
		}
		/// <summary>
		/// Each call adds another handler to ResourceResolve, so this should be called only once.
		/// </summary>
		internal static void Register()
		{
			AppDomain currentDomain = AppDomain.CurrentDomain;
			currentDomain.ResourceResolve += new ResolveEventHandler(ResourceResolver.OnResourceResolve);
		}
		/// <summary>
		/// Returns the embedded assembly only when it holds a manifest resource named exactly
		/// args.Name. Otherwise it returns null, so resolution goes on to any other handlers.
		/// </summary>
		private static System.Reflection.Assembly OnResourceResolve(object sender, ResolveEventArgs args)
		{
			System.Reflection.Assembly result;
			if (ResourceResolver.embeddedAssembly != null)
			{
				string[] manifestResourceNames = ResourceResolver.embeddedAssembly.GetManifestResourceNames();
				for (int i = 0; i < manifestResourceNames.Length; i++)
				{
					string resourceName = manifestResourceNames[i];
					if (resourceName == args.Name)
					{
						result = ResourceResolver.embeddedAssembly;
						return result;
					}
				}
				result = null;
			}
			else
			{
				result = ResourceResolver.embeddedAssembly;
			}
			return result;
		}
	}
}
