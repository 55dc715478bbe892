using System.Collections.Generic;

namespace Settings
{
	/// <summary>
	/// Language and culture name pairs in table order. A language may stand more than once (the
	/// first entry wins), as every entry does while the hidden string table reads empty.
	/// </summary>
	internal sealed class LanguageCultureTable : List<KeyValuePair<string, string>>
	{
		public void Add(string language, string cultureName)
		{
			Add(new KeyValuePair<string, string>(language, cultureName));
		}
	}
}
