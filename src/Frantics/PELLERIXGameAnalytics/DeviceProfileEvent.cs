using GalvoNor;

namespace Frantics.PELLERIXGameAnalytics
{
	/// <summary>
	/// The phone's model, memory (MB), system, graphics chip and screen resolution ("WxH").
	/// Raised by WWSGAHelper; WWSGAManager sends it to the analytics service.
	/// </summary>
	public class DeviceProfileEvent : KNBaseEvent
	{
		public string DeviceModel;
		public int DeviceMemory;
		public string DeviceOs;
		public string DeviceGraphicsChip;
		public string DeviceScreenResolution;
	}
}
