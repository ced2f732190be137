// Stand-in for Unity's Resources and asset types. Resources.Load reads src/Resources as copied beside the build:
// a TextAsset is a file <path>.bytes or <path>.txt, and a TextAsset with no file is null, as in Unity. The art is
// missing, so a prefab, material, audio clip or mixer that has no file is a blank object of that kind. An asset
// bundle is a zip archive whose entries are its assets, each loaded as a TextAsset; with no file it is a blank one
// that holds no assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine.Audio;

namespace UnityEngine
{
	public sealed class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
	}

	public static class Resources
	{
		static Dictionary<string, Object> blanks = new Dictionary<string, Object>();

		static string root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		/// <summary>Without a type a path under Audio/ is taken for a mixer and any other for a prefab.</summary>
		public static Object Load(string path)
		{
			return Load(path, path.StartsWith("Audio/") ? typeof(AudioMixer) : typeof(GameObject));
		}

		public static Object Load(string path, Type type)
		{
			foreach (string ext in new[] { ".bytes", ".txt" })
			{
				string file = Path.Combine(root, path + ext);
				if (File.Exists(file) && (type == typeof(TextAsset) || type == typeof(Object)))
					return new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(file) };
			}
			if (type == typeof(TextAsset)) return null;
			string key = type.Name + ":" + path;
			if (blanks.TryGetValue(key, out Object blank) && blank) return blank;
			if (type == typeof(GameObject))
			{
				SceneData saved = Engine.loadingScene;
				Engine.loadingScene = Engine.dontDestroyScene;
				GameObject prefab = new GameObject(Path.GetFileName(path));
				Engine.loadingScene = saved;
				Engine.unlist(prefab);
				blank = prefab;
			}
			else if (type == typeof(Material)) blank = new Material((Shader)null) { name = Path.GetFileName(path) };
			else if (type == typeof(AudioClip)) blank = new AudioClip { name = Path.GetFileName(path) };
			else if (type == typeof(AudioMixer)) blank = new AudioMixer { name = Path.GetFileName(path) };
			else return null;
			blanks[key] = blank;
			return blank;
		}

		public static void UnloadAsset(Object assetToUnload) { }
	}

	public class AssetBundle : Object
	{
		Dictionary<string, byte[]> assets = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

		public static AssetBundle LoadFromFile(string path)
		{
			AssetBundle bundle = new AssetBundle { name = Path.GetFileName(path) };
			if (!File.Exists(path)) return bundle;
			using (ZipArchive zip = ZipFile.OpenRead(path))
				foreach (ZipArchiveEntry entry in zip.Entries)
				{
					MemoryStream bytes = new MemoryStream();
					using (Stream s = entry.Open()) s.CopyTo(bytes);
					bundle.assets[entry.FullName] = bytes.ToArray();
				}
			return bundle;
		}

		public string[] AllAssetNames() { return new List<string>(assets.Keys).ToArray(); }

		public Object LoadAsset(string name)
		{
			return assets.TryGetValue(name, out byte[] bytes) ? new TextAsset { name = name, bytes = bytes } : null;
		}
		public void Unload(bool unloadAllLoadedObjects) { }
	}
}
