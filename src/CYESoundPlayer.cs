using UnityEngine;
using System.Collections.Generic;

//////////////////////////////////////////////
//
// CYESoundPlayer
//
// A list of named UI sounds ("button_click", "checkbox_positive"...). Each name plays one of
// its clips, picked at random.
//
//////////////////////////////////////////////
public class CYESoundPlayer : MonoBehaviour
{
	[System.Serializable]
	public class SoundSet
	{
		public string SoundType = string.Empty;
		public AudioClip[] Clips;
		public float Volume = 1f;
	}

	public List<SoundSet> Sounds = new List<SoundSet>();

	/// <summary>
	/// Plays the first set named sound_type as a sound without position. Unknown names play
	/// nothing.
	/// </summary>
	public void PlaySoundFromList(string sound_type)
	{
		foreach(SoundSet set in Sounds)
		if(set != null && set.SoundType == sound_type)
		{
			CYESoundManager.Get().SpawnRandomSound(set.Clips, Vector3.zero, set.Volume, false);
			return;
		}
	}
}
