namespace HHConfig
{
	/// <summary>
	/// The settings shipped with the game, read from the LocalConfig resource.
	/// </summary>
	public class LocalConfig
	{
		public string remoteConfigUrl;
	}
}
