using UnityEngine;
using System.Collections.Generic;

//////////////////////////////////////////////
//
// CYEStoryMapController
//
// The campaign map, beside the world controller of the map scene. The army squad (the
// campaign side's squad) walks from village to village; a walk may not enter the tiles that an
// unwon battle keeps closed. Standing on a battle opens the map UI's battle panel. The camera
// scrolls along x only: dragged by the input, flung after a drag, or led to a pad target.
//
//////////////////////////////////////////////
public class CYEStoryMapController : MonoBehaviour
{
	/// <summary>
	/// How fast the camera closes in on a fling or pad target (share of the gap per second).
	/// </summary>
	public float CameraFollowSpeed = 4f;

	[HideInInspector]
	public CYESquadController CurrentSquad;
	[HideInInspector]
	public List<CYEStoryMapBattleController> AllStoryMapBattles = new List<CYEStoryMapBattleController>();

	// Camera x wanted now (the input sets it while dragging).
	[HideInInspector]
	public float CameraPosX;
	// Where a fling carries the camera after a drag; 0 is "no target".
	[HideInInspector]
	public float NextCameraPosX = 0;
	// Where the pad leads the camera; -666 is "no target".
	[HideInInspector]
	public float TargetPosX = -666f;
	// Set while the pad cursor is held on TargetPosX.
	[HideInInspector]
	public bool IsSomeFreshTarget = false;
	// The right end of what may be seen (the nearest unwon battle that closes an area); -666 is
	// "no limit".
	[HideInInspector]
	public float MaxXVisiblePos = -666f;
	// The camera's place as this map sets it, and that of the frame before.
	[HideInInspector]
	public Vector3 CurrentCameraPosition;
	[HideInInspector]
	public Vector3 LastCameraPosition;
	[HideInInspector]
	public bool KeepDrag = false;
	[HideInInspector]
	public bool DuringDrag = false;

	private bool Initialized = false;
	private CYEStoryMapBattleController LastBattleUnderSquad = null;

	public bool IsInitialized()
	{
		return Initialized;
	}

	void Start()
	{
		CYEWorldController world = CYEWorldController.Get();

		foreach (CYESquadController squad in world.AllSquads)
		{
			if (squad && squad.Player == CYE_PLAYER.PLAYER1)
			{
				CurrentSquad = squad;
				break;
			}
		}

		// The army stands where it stood when the map was left (z 666: not set, the first tile).
		Vector3 lastPos = CYEGameStateController.Get().CurrentCampaign.LastWorldMapPlayerPos;
		CYETileController lastTile = lastPos.z != 666 ? world.GetTileControllerAt(lastPos) : null;
		if (CurrentSquad && lastTile)
		{
			CurrentSquad.transform.position = lastPos;
			CurrentSquad.MyTile = lastTile;
		}

		world.MakeNewBeerTributes();
		foreach (CYEStoryMapVillage village in FindObjectsOfType<CYEStoryMapVillage>())
		{
			village.UpdateState();
		}

		foreach (CYEStoryMapBattleController battle in FindObjectsOfType<CYEStoryMapBattleController>())
		{
			if (battle.StoryAreaToUnlock && !battle.IsWon() && (MaxXVisiblePos == -666f || battle.transform.position.x < MaxXVisiblePos))
			{
				MaxXVisiblePos = battle.transform.position.x;
			}
		}

		CurrentCameraPosition = LastCameraPosition = Camera.main.transform.position;
		CameraPosX = CurrentSquad ? CurrentSquad.transform.position.x : CurrentCameraPosition.x;
		UpdateCameraPos();
		LastCameraPosition = CurrentCameraPosition;

		if (CYEStoryMapUI.Get())
		{
			CYEStoryMapUI.Get().UpdateStatisticsPanel();
		}

		Initialized = true;
	}

	void Update()
	{
		if (!Initialized)
		{
			return;
		}

		LastCameraPosition = CurrentCameraPosition;

		if (!DuringDrag)
		{
			float step = Mathf.Clamp01(CameraFollowSpeed * Time.unscaledDeltaTime);
			if (NextCameraPosX != 0)
			{
				CameraPosX = Mathf.Lerp(CameraPosX, NextCameraPosX, step);
				if (Mathf.Abs(CameraPosX - NextCameraPosX) < 0.01f)
				{
					NextCameraPosX = 0;
				}
			}
			else if (TargetPosX != -666f)
			{
				CameraPosX = Mathf.Lerp(CameraPosX, TargetPosX, step);
			}
		}

		UpdateCameraPos();
		UpdateBattleUnderSquad();
	}

	/// <summary>
	/// Puts the camera on CameraPosX, kept so that the view stays over the map and left of
	/// MaxXVisiblePos (1.5 units past it).
	/// </summary>
	public void UpdateCameraPos()
	{
		Camera camera = Camera.main;
		Bounds bounds = CYEWorldController.Get().GlobalBounds;
		float halfWidth = camera.orthographicSize * camera.aspect;

		float minX = bounds.min.x + halfWidth;
		float maxX = bounds.max.x;
		if (MaxXVisiblePos != -666f)
		{
			maxX = Mathf.Min(maxX, MaxXVisiblePos + 1.5f);
		}
		maxX -= halfWidth;

		// A map narrower than the view keeps the view on its left end.
		CameraPosX = maxX < minX ? minX : Mathf.Clamp(CameraPosX, minX, maxX);

		CurrentCameraPosition = camera.transform.position;
		CurrentCameraPosition.x = CameraPosX;
		camera.transform.position = CurrentCameraPosition;
	}

	/// <summary>
	/// The army squad may step from one tile onto the other: the target is enterable and no unwon
	/// battle keeps it closed.
	/// </summary>
	public bool CanEnterTile(CYETileController from, CYETileController to, CYESquadController squad)
	{
		if (!to || !to.Enterable)
		{
			return false;
		}
		foreach (CYEStoryMapBattleController battle in AllStoryMapBattles)
		{
			if (battle && battle.IsLockingTile(to))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Where the army squad rests is kept in the campaign's state. When it comes to rest on a
	/// battle, the battle panel opens for it (once per arrival).
	/// </summary>
	private void UpdateBattleUnderSquad()
	{
		if (!CurrentSquad || CurrentSquad.IsDuringMovement || CurrentSquad.MovementPath.Count > 0 || !CYEStoryMapUI.Get())
		{
			return;
		}
		CYEGameStateController.Get().CurrentCampaign.LastWorldMapPlayerPos = CurrentSquad.transform.position;

		CYEStoryMapBattleController battle = CurrentSquad.SquadTile ? CurrentSquad.SquadTile.StoryBattleOnTile : null;
		if (battle && !battle.isActiveAndEnabled)
		{
			battle = null;
		}

		if (battle && battle != LastBattleUnderSquad && !CYEStoryMapUI.Get().IsBattlePanelActive())
		{
			CYEStoryMapUI.Get().ShowBattlePanel(battle);
		}
		LastBattleUnderSquad = battle;
	}
}
