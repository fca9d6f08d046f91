/*
 * Texts load once, on the first Get, and stay cached. A line needs an '=' after its first
 * character. A later repeat of a key replaces the earlier one, and an unknown key comes back
 * unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Texts in the current language, from the key=text table in Resources/Localization.
/// </summary>
public static class Localization
{
	private static string _language = "English";
	private static Dictionary<string, string> _texts;

	public static string Get(string key)
	{
		if (_texts == null)
		{
			_texts = new Dictionary<string, string>();
			foreach (string line in Resources.Load<TextAsset>("Localization/" + _language).text.Split('\n'))
			{
				int split = line.IndexOf('=');
				if (split > 0)
					_texts[line.Substring(0, split)] = line.Substring(split + 1).Trim();
			}
		}

		string text;
		return _texts.TryGetValue(key, out text) ? text : key;
	}
}
