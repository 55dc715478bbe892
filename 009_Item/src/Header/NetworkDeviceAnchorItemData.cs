namespace Item.Header
{
	using Interfaces;
	using ViewHelper;
	using System;

	/// <summary>
	/// NetworkDeviceAnchorItem information item
	/// </summary>
	[Serializable]
	public sealed class NetworkDeviceAnchorItemData : BaseItemData
	{
	}
}
