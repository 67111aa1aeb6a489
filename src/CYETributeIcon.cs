using UnityEngine;

//////////////////////////////////////////////
//
// CYETributeIcon
//
// A tribute lying on the campaign map (beer from a won village). Clicking it earns
// TributeCount of TributeType.
//
//////////////////////////////////////////////
public class CYETributeIcon : MonoBehaviour
{
	public string TributeType = "Beer";

	[HideInInspector]
	public int TributeCount = 0;

	/// <summary>
	/// Animated icons fly out of the village after the map's start delay; the others lie in
	/// place at once.
	/// </summary>
	[HideInInspector]
	public bool WithAnimation = true;

	[HideInInspector]
	public SpriteRenderer MySpriteRenderer;

	void Awake()
	{
		MySpriteRenderer = GetComponent<SpriteRenderer>();

		if(CYEWorldController.Get() && !CYEWorldController.Get().AllTributeIcons.Contains(this))
			CYEWorldController.Get().AllTributeIcons.Add(this);
	}

	void OnDestroy()
	{
		if(CYEWorldController.Get())
			CYEWorldController.Get().AllTributeIcons.Remove(this);
	}

	/// <summary>
	/// Picks the icon up: it leaves the map's list and is destroyed. order is the place of this
	/// icon among those picked by one click; only the first plays the pick sound.
	/// </summary>
	public void EarnThis(int order)
	{
		if(CYEWorldController.Get())
			CYEWorldController.Get().AllTributeIcons.Remove(this);

		if(order == 0 && CYEMainConfig.Get())
			CYESoundManager.Get().SpawnRandomSound(CYEMainConfig.Get().AudioSettings.BeerTributePickSounds, transform.position);

		Destroy(gameObject);
	}
}
