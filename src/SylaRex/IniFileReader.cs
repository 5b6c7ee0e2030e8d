using System;
using System.IO;
using System.Net;

namespace SylaRex
{
	public static class IniFileReader
	{
		/// <summary>
		/// Reads the INI text at url and returns the value of key under [section], or defaultValue
		/// when the text can't be read or holds no such key.
		/// </summary>
		public static string ReadValue(string section, string key, string url, string defaultValue)
		{
			string text;
			try
			{
				using (WebClient webClient = new WebClient())
				{
					text = webClient.DownloadString(url);
				}
			}
			catch (Exception)
			{
				return defaultValue;
			}
			string currentSection = "";
			using (StringReader reader = new StringReader(text))
			{
				for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
				{
					line = line.Trim();
					int equals = line.IndexOf('=');
					if (line.StartsWith("[") && line.EndsWith("]"))
					{
						currentSection = line.Substring(1, line.Length - 2).Trim();
					}
					else if (equals > 0 && string.Equals(currentSection, section, StringComparison.OrdinalIgnoreCase) && string.Equals(line.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
					{
						return line.Substring(equals + 1).Trim();
					}
				}
			}
			return defaultValue;
		}
	}
}
