// Stand-ins for the Unity engine's saved settings, resources and web requests, not the engine itself:
// PlayerPrefs kept in a file beside the running program, Resources read from the Resources folder
// beside it, and WWW fetching its URL for real over HTTP.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        private static Dictionary<string, string> prefs;

        private static Dictionary<string, string> Prefs => prefs ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(line => line.Split('\t')).ToDictionary(pair => pair[0], pair => pair[1])
            : new Dictionary<string, string>();

        public static bool HasKey(string key) => Prefs.ContainsKey(key);

        public static int GetInt(string key) => Prefs.TryGetValue(key, out string value) ? int.Parse(value) : 0;

        public static float GetFloat(string key) => Prefs.TryGetValue(key, out string value) ? float.Parse(value, CultureInfo.InvariantCulture) : 0;

        /// <summary>
        /// Every Set writes the whole file at once, whereas Unity's PlayerPrefs keeps changes in
        /// memory until Save or quitting.
        /// </summary>
        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void SetFloat(string key, float value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void DeleteAll() {
            Prefs.Clear();
            Save();
        }

        private static void Set(string key, string value) {
            Prefs[key] = value;
            Save();
        }

        private static void Save() => File.WriteAllLines(file, Prefs.Select(pair => pair.Key + "\t" + pair.Value));
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder, path + ".*").FirstOrDefault() : null;
            // Only TextAsset loads here and any other type gives null, while Unity's
            // Resources.Load also loads textures, audio clips and other assets.
            if (file == null || typeof(T) != typeof(TextAsset)) {
                return null;
            }
            return new TextAsset { name = path, text = File.ReadAllText(file) } as T;
        }
    }

    public class WWW
    {
        private readonly Task<(string text, string error)> download;

        public WWW(string url) {
            download = Task.Run(() => Fetch(url));
        }

        public bool isDone => download.IsCompleted;

        public string text => isDone ? download.Result.text : null;

        public string error => isDone ? download.Result.error : null;

        private static async Task<(string, string)> Fetch(string url) {
            try {
                using HttpClient client = new HttpClient();
                using HttpResponseMessage response = await client.GetAsync(url);
                string body = await response.Content.ReadAsStringAsync();
                return response.IsSuccessStatusCode ? (body, null) : (body, (int)response.StatusCode + " " + response.ReasonPhrase);
            }
            catch (Exception e) {
                return (null, e.Message);
            }
        }
    }
}
