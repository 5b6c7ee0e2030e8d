namespace SylaRex
{
	/// <summary>
	/// The class the host creates to load the add-on.
	/// </summary>
	public class Extender : S50cBL22._ISageExtender
	{
		public string Initialize(string ApplicationKey)
		{
			return "";
		}

		public void SetExtenderEventHandler(string EntityID, S50cBL22.ExtenderEvents EventHandler)
		{
		}

		public object SetExtenderSystemEventHandler(S50cBL22.ExtenderSystemEvents EventHandler)
		{
			new SystemHandler().SetExtenderSystemEventHandler(EventHandler);
			return null;
		}
	}
}
