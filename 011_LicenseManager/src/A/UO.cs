namespace A
{
	/// <summary>
	/// Listener registered with ILicenseStateMachine. Nothing implements that machine or calls
	/// the listener.
	/// </summary>
	internal interface UO
	{
	}
}
