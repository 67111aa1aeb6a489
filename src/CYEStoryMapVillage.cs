using UnityEngine;
using UnityEngine.UI;

//////////////////////////////////////////////
//
// CYEStoryMapVillage
//
// A village on the campaign map, beside the CYEStoryMapBattleController of the battle fought for
// it (the same object, so the same name as the battle's saved state). Once won it pays
// BeerTributeQuantity beer as tribute icons spawned around it (its children); BeerTributeObject
// shows how much is still lying there.
//
//////////////////////////////////////////////
public class CYEStoryMapVillage : MonoBehaviour
{
	public int BeerTributeQuantity = 0;

	/// <summary>
	/// Shown while the village still owes beer.
	/// </summary>
	public GameObject BeerTributeObject;

	/// <summary>
	/// Texts showing the beer still to earn here.
	/// </summary>
	public Text[] BeerTributeTexts = new Text[0];

	/// <summary>
	/// Shows the beer still owed here (the map calls it once its tributes are out).
	/// </summary>
	public void UpdateState()
	{
		CYEStoryMapBattleController battle = GetComponent<CYEStoryMapBattleController>();
		CYEBattleState state = battle ? battle.GetBattleState() : null;
		int beersToEarn = state != null ? state.BeersToEarn : 0;

		UpdateTexts(beersToEarn.ToString());
		if (BeerTributeObject)
		{
			BeerTributeObject.SetActive(beersToEarn > 0);
		}
	}

	public void UpdateTexts(string text)
	{
		foreach (Text t in BeerTributeTexts)
		{
			if (t)
			{
				t.text = text;
			}
		}
	}

	/// <summary>
	/// Picks up every tribute icon lying around this village; true when some beer was earned.
	/// </summary>
	public bool EarnBeerTributes()
	{
		bool anyEarn = false;
		foreach (CYETributeIcon icon in GetComponentsInChildren<CYETributeIcon>())
		{
			// An icon picked up by an earlier call in this loop has left the world's list already.
			if (CYEWorldController.Get().AllTributeIcons.Contains(icon) && CYEWorldController.Get().EarnTributeAt(icon.transform.position))
			{
				anyEarn = true;
			}
		}
		return anyEarn;
	}
}
