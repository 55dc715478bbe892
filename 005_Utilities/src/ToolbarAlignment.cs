namespace Utilities
{
	/// <summary>
	/// The values are explicit, so reordering the members does not change them.
	/// </summary>
	public enum ToolbarAlignment
	{
		Left = 0,
	        Right =1
	}
}
