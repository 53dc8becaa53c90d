/*
 * Lazily creates one persistent loader. On Awake it parses a local config text asset from
 * Resources, then downloads the remote config from the URL that config names. If the local asset
 * is absent, nothing else loads; if the download errors or returns empty text, LoadDefaultConfig
 * runs instead. RemoteConfig stays null until a download succeeds.
 */
using UnityEngine;
using System.Collections;

namespace HHConfig
{
	public class ConfigLoader : MonoBehaviour
	{
		#region Config Property

		public LocalConfig LocalConfig
		{
			get
			{
				return localConfig;
			}
		}

		public RemoteConfig RemoteConfig
		{
			get
			{
				return remoteConfig;
			}
		}
		
		#endregion

		#region Instance

		const string LocalConfigFilename = "LocalConfig";

		LocalConfig localConfig;
		RemoteConfig remoteConfig;
		
		private static ConfigLoader instance;

		public static ConfigLoader Instance
		{
			get
			{
				// Awake runs while the component is being added, so configs start loading on first
				// access.
				if (instance == null)
				{
					GameObject go = new GameObject("HH_ConfigLoader", typeof(ConfigLoader));
					instance = go.GetComponent<ConfigLoader>();
				}
					
				return instance;
			}
		}
		
		#endregion

		private void Awake()
		{
			DontDestroyOnLoad(gameObject);
			LoadConfigs();
		}

		void LoadConfigs()
		{
			TextAsset textAsset = Resources.Load<TextAsset>(LocalConfigFilename);

			if (textAsset == null)
			{
				Debug.LogError("Missing Local config file, or not in resources folder: " + LocalConfigFilename);
				return;
			}

			localConfig = ConfigParser.ParseLocalConfig(textAsset);

			StartCoroutine(LoadRemoteConfig());
		}

		IEnumerator LoadRemoteConfig()
		{
			WWW www = new WWW(localConfig.remoteConfigUrl);
			yield return www;

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError("Unable to load remote config: " + www.error);
				LoadDefaultConfig();

				yield break;
			}

			if (string.IsNullOrEmpty(www.text))
			{
				Debug.LogError("No text file found at: " + localConfig.remoteConfigUrl);
				LoadDefaultConfig();
				yield break;
			}

			remoteConfig = ConfigParser.ParseRemoteConfig(localConfig, www.text);
		}

		void LoadDefaultConfig()
		{

		}
	}
}
