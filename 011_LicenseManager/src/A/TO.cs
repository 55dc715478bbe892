namespace A
{
	/// <summary>
	/// States of ILicenseStateMachine. Nothing implements that machine, and no state is named.
	/// </summary>
	internal enum TO
	{
	}
}
