using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts by key, read from Resources/Localization.txt: one "key<TAB>text" per line.
/// </summary>
public static class Localization
{
	static Dictionary<string, string> dictionary;

	/// <summary>
	/// The text for the key; a key the dictionary lacks comes back as given.
	/// </summary>
	public static string lookupInDictionary(string key)
	{
		if (dictionary == null) {
			dictionary = new Dictionary<string, string>();
			foreach (string line in Resources.Load<TextAsset>("Localization").text.Split('\n')) {
				string[] parts = line.Split('\t');
				if (parts.Length == 2) {
					dictionary[parts[0]] = parts[1];
				}
			}
		}
		string text;
		return dictionary.TryGetValue(key, out text) ? text : key;
	}

	/// <summary>
	/// The text of the current language for a text written in the game's source language.
	/// </summary>
	public static string translate(string text)
	{
		return lookupInDictionary(text);
	}
}
