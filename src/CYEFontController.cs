/*
 * Applies a per-language font size and line spacing to the Text on the same object. The preset is
 * chosen by PresetID for the current localization language. It is looked up first in this
 * component's OverrideGlobalPreset, then in the global config's font presets, and otherwise the
 * size and spacing captured in Awake are used. The lookup runs in LateUpdate only after the
 * component is enabled or the Text's font has changed.
 */
using UnityEngine;
using System.Collections.Generic;

public class CYEFontController : MonoBehaviour
{
	[System.Serializable]
	public class FontPreset
	{
		[System.Serializable]
		public class Preset
		{
			public string PresetID = string.Empty;
			public int FontSize = 0;
			public float LineSpacing = 0.0f;
		}
		
		public string Language = string.Empty;
		public List<Preset> Presets = new List<Preset>();
	}
	
	public string PresetID = string.Empty;
	public List<FontPreset> OverrideGlobalPreset = new List<FontPreset>();
	
	/// <summary>
	/// Set by OnEnable and by a font change; cleared after one preset pass, so the lookup does not
	/// run every frame.
	/// </summary>
	bool DoUpdate = false;
	
	UnityEngine.UI.Text MyTextComponent;
	Font PreviousFont = null;
	
	FontPreset.Preset DefaultPreset; 
	
	// Use this for initialization
	void Awake ()
	{
		MyTextComponent = GetComponent<UnityEngine.UI.Text>();

		// Captured before any preset is applied, so falling back restores the Text's authored size
		// and spacing.
		DefaultPreset = new FontPreset.Preset();
		if(MyTextComponent)
		{
			DefaultPreset.FontSize = MyTextComponent.fontSize;
			DefaultPreset.LineSpacing = MyTextComponent.lineSpacing;
		}
	}
	
	void OnEnable ()
	{
		DoUpdate = true;
	}
	
	// Update is called once per frame
	void LateUpdate ()
	{
		if(MyTextComponent)
		{
			if(PreviousFont != MyTextComponent.font)
			{
				DoUpdate = true;
				
				PreviousFont = MyTextComponent.font;
			}
		
			if(DoUpdate)
			{
				// Both sides are lowercased, so language matching ignores case; entries with an
				// empty Language never match.
				string lang = I2.Loc.LocalizationManager.CurrentLanguage.ToLower();
			
				FontPreset.Preset UsePreset = null;
				
				if(OverrideGlobalPreset.Count > 0)
				{
					foreach(var i in OverrideGlobalPreset)
					{
						if(i.Language.Length > 0 && i.Language.ToLower() == lang)
						{
							foreach(var j in i.Presets)
							{
								if(j.PresetID == PresetID)
								{	
									// The first matching PresetID in the first matching language
									// wins, and the outer loop stops there.
									UsePreset = j;
									break;
								}
							}
							
							if(UsePreset != null)
								break;
						}
					}
				}
				
				if(UsePreset == null)
				{
					foreach(var i in CYEMainConfig.Get().GraphicsSettings.FontsPresets)
					{
						if(i.Language.Length > 0 && i.Language.ToLower() == lang)
						{
							foreach(var j in i.Presets)
							{
								if(j.PresetID == PresetID)
								{	
									UsePreset = j;
									break;
								}
							}
							
							if(UsePreset != null)
								break;
						}
					}
				}
				
				if(UsePreset == null)
					UsePreset = DefaultPreset;
				
				if(UsePreset != null)
				{
					// FontSize is applied as stored, while a LineSpacing of 0 leaves the current
					// spacing unchanged.
					if(MyTextComponent.fontSize != UsePreset.FontSize)
						MyTextComponent.fontSize = UsePreset.FontSize;
					
					if(UsePreset.LineSpacing != 0.0f && MyTextComponent.lineSpacing != UsePreset.LineSpacing)
						MyTextComponent.lineSpacing = UsePreset.LineSpacing;
				}
				
				DoUpdate = false;
			}
		}

	}
}
