/*
 * One shared settings object with defaults of sensitivity 1 and language "tw", plus a delegate
 * slot for language-change listeners.
 */
namespace SystemSettings
{
	public delegate void LanguageUpdate();

	public class SettingData
	{
		public static SettingData instance = new SettingData();

		public float sensitivity = 1f;
		public string language = "tw";
		public LanguageUpdate onLanguageUpdate;
	}
}
