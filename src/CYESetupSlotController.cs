using UnityEngine;

/// <summary>
/// A place on the board used during the setup phase. It is kept in the world's AllSetupSlots and
/// registered on the tile under it.
/// </summary>
public class CYESetupSlotController : MonoBehaviour
{
	[HideInInspector]
	public CYETileController MyTile;

	void OnEnable()
	{
		if (CYEWorldController.Get() && !CYEWorldController.Get().AllSetupSlots.Contains(this))
		{
			CYEWorldController.Get().AllSetupSlots.Add(this);
		}

		// A slot enabled again goes back on the tile it had.
		if (MyTile)
		{
			MyTile.SetupSlotOnTile = this;
		}
	}

	void Start()
	{
		// The tile grid exists only after the world's Awake, so the tile is looked up here.
		MyTile = CYEWorldController.Get().GetTileControllerAt(transform.position);
		if (MyTile)
		{
			MyTile.SetupSlotOnTile = this;
		}
		else
		{
			Debug.LogError("No tile under setup slot ! " + transform.position);
		}
	}

	void OnDisable()
	{
		if (CYEWorldController.Get())
		{
			CYEWorldController.Get().AllSetupSlots.Remove(this);
		}

		if (MyTile && MyTile.SetupSlotOnTile == this)
		{
			MyTile.SetupSlotOnTile = null;
		}
	}
}
