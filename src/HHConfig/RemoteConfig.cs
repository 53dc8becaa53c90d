using System.Collections.Generic;

namespace HHConfig
{
	/// <summary>
	/// The settings downloaded from the address that LocalConfig names, read by key.
	/// </summary>
	public class RemoteConfig
	{
		readonly Dictionary<string, string> settings;

		public RemoteConfig(Dictionary<string, string> settings)
		{
			this.settings = settings;
		}

		/// <summary>
		/// The setting's text, or null when the remote config does not carry it.
		/// </summary>
		public string this[string key]
		{
			get
			{
				string value;
				return settings.TryGetValue(key, out value) ? value : null;
			}
		}
	}
}
