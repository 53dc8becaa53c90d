/*
 * Splits text into key=value settings: ParseLocalConfig keeps only the remoteConfigUrl value from
 * a TextAsset, and ParseRemoteConfig wraps every pair in a RemoteConfig.
 */
using UnityEngine;
using System.Collections.Generic;

namespace HHConfig
{
	/// <summary>
	/// Reads both configs from plain text of key=value lines; other lines are skipped.
	/// </summary>
	public static class ConfigParser
	{
		public static LocalConfig ParseLocalConfig(TextAsset textAsset)
		{
			LocalConfig localConfig = new LocalConfig();
			Parse(textAsset.text).TryGetValue("remoteConfigUrl", out localConfig.remoteConfigUrl);
			return localConfig;
		}

		public static RemoteConfig ParseRemoteConfig(LocalConfig localConfig, string text)
		{
			return new RemoteConfig(Parse(text));
		}

		static Dictionary<string, string> Parse(string text)
		{
			Dictionary<string, string> settings = new Dictionary<string, string>();
			foreach (string line in text.Split('\n'))
			{
				string trimmed = line.Trim();
				int equals = trimmed.IndexOf('=');
				if (equals > 0)
				{
					// Splits at the first '=', so a=b=c gives key a the value b=c. A line with no
					// '=' or one that starts with it is skipped, and a later repeat of a key wins.
					settings[trimmed.Substring(0, equals).Trim()] = trimmed.Substring(equals + 1).Trim();
				}
			}
			return settings;
		}
	}
}
