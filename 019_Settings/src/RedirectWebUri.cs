using Interfaces;
using A;

namespace Settings
{
	/// <summary>
	/// The web addresses the program opens all go through one redirect address, which takes the
	/// type's number as its key.
	/// </summary>
	internal sealed class RedirectWebUri : IRedirectWebUri
	{
		public string GetUri(RedirectWebUriType typ)
		{
			return string.Format(MM.A(3213), (int)typ);
		}
	}
}
