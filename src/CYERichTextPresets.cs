using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Named rich text snippets: each Tag found in a localized text is replaced by its Value.
/// </summary>
public class CYERichTextPresets : MonoBehaviour
{
	[System.Serializable]
	public class Preset
	{
		public string Tag = string.Empty;
		public string Value = string.Empty;
	}

	public List<Preset> Presets = new List<Preset>();

	public string ReplaceInText(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}
		foreach (Preset preset in Presets)
		{
			if (!string.IsNullOrEmpty(preset.Tag))
			{
				text = text.Replace(preset.Tag, preset.Value);
			}
		}
		return text;
	}
}
