/*
 * Runs the radial count menu shown for a dragged squad's drag entry: the player picks a preset
 * head count from the buttons or, after moving over the panel for a moment, sweeps a needle to
 * choose any count between two button values. Ini builds the counts with CreateNewListOfCounts,
 * picks a ribbon side from how close the drag point is to a screen edge, fills or instantiates the
 * buttons, places them and builds the flag's hover polygon, then calls UpdateNeedleRotation once.
 * UpdateNeedleRotation takes each later screen position with a drag ID. It drops fingers owned by
 * other menus, runs the TimeFromLastSmooth timer, maps the needle angle to a count and calls
 * ReleaseSquadMove when the pointer lifts. LateUpdate does the same release when a tracked touch
 * finger disappears. Each enabled instance sits in the world controller's
 * AllSquadSmoothCountControllers list, which the finger-ownership check scans.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.Analytics;
using System.Linq;

public class CYESquadSmoothCountController : MonoBehaviour
{
	/// <summary>
	/// Selects which ribbon image is active and so which placement children ResetButtonPlacement
	/// reads. Ini picks it from the drag point's screen edge and falls back to None when three or
	/// more buttons after button 0 carry CYEGraphicIgnoreRaycast.
	/// </summary>
	public enum RibbonSide
	{
		None,
		Top,
		Bottom,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight
	}

	/// <summary>
	/// Set once the pre-smoothing pointer position has been stored in
	/// LastDragPostitionBeforeSmooth, and cleared when the timer drops back to zero. The movement
	/// threshold is therefore measured from where hovering began.
	/// </summary>
	bool IsSavedPrevPos = false;

	/// <summary>
	/// Latest distinct debug text built by UpdateNeedleRotation; PrintInfo replaces it only when
	/// the text changes.
	/// </summary>
	string LastPrintInfo = string.Empty;
	[HideInInspector]
	public bool IsPanelHover;
	/// <summary>
	/// Total count passed to the last Ini; the drag entry's texts show it until smoothing
	/// overwrites them.
	/// </summary>
	[HideInInspector]
	public float OriginalPeopleToSend;
	[HideInInspector]
	public CYESquadCountButtonController CurrentPressedButton;
	public GameObject SmoothCountButtonPrefab;
	public GameObject Needle;
	public GameObject FingerPivot;
	public GameObject SliderObject;
	public GameObject SmoothCountDisplay;
	public Vector3 FlagPosOffset;
	public Vector3 ArcPosOffset;
	public Vector3 FinalCountPosOffset;
	[HideInInspector]
	public Vector3 LastScreenPosition = Vector3.zero;
	[HideInInspector]
	public Vector2 LastPositionForHoverPanel;
	/// <summary>
	/// Screen point the arc is built around. It starts as the snapped drag point plus the rotated
	/// ArcPosOffset and becomes the needle position once predefined buttons are placed.
	/// </summary>
	[HideInInspector]
	public Vector3 PivotPostition;
	/// <summary>
	/// Arc rotation in radians chosen by Ini from the screen edge. UpdateNeedleRotation subtracts
	/// it before measuring angles and adds it back when it rotates the needle.
	/// </summary>
	float ArcCenterAngle;
	[HideInInspector]
	public CYESquadController Squad;
	public CYEInputModeGame InputModeGame;
	[HideInInspector]
	public CYEInputModeGame.DragEntry Entry;
	[HideInInspector]
	public bool WasIni;
	/// <summary>
	/// -2 means unset. Ini locks it to the first pad-driven drag entry's ID, after which
	/// UpdateNeedleRotation ignores every other drag ID.
	/// </summary>
	[HideInInspector]
	public int OnlyForInputID = -2;
	/// <summary>
	/// Ramp timer in seconds. It grows while the pointer moves over the panel, and once it reaches
	/// DragTimeToStartSmooth the menu switches from preset buttons to the free needle count. It is
	/// clamped to 0..2.
	/// </summary>
	[HideInInspector]
	public float TimeFromLastSmooth;
	/// <summary>
	/// Touch finger that owns smoothing, or -1 for none. Other controllers compare against it so
	/// that one finger drives only one menu.
	/// </summary>
	[HideInInspector]
	public int SmoothControllTouchFingerID = -1;

	public List<CYESquadCountButtonController> PredefinedListOfButtons = new List<CYESquadCountButtonController>();
	[HideInInspector]
	public List<CYESquadCountButtonController> listOfButtons = new List<CYESquadCountButtonController>();
	[HideInInspector]
	public List<float> listOfCounts = new List<float>();
	[HideInInspector]
	public float SmoothPeopleToSend = -1;
	[HideInInspector]
	public float PrevCountToSend = -1;

	public GameObject FlagImageObject;
	[HideInInspector]
	public Image FlagImage;
	/// <summary>
	/// Polygon that Ini builds around the predefined buttons. When it exists it decides panel hover
	/// instead of the radius-and-angle test.
	/// </summary>
	PolygonCollider2D FlagCollider;
	public bool CountDisplayFollowCursorInsteadNeedle = true;

	public bool FitToScreenEdges = true;
	public Vector3 OffsetForNone;
	public Vector3 OffsetForTop;
	public Vector3 OffsetForBottom;
	public Vector3 OffsetForTopLeft;
	public Vector3 OffsetForTopRight;
	public Vector3 OffsetForBottomLeft;
	public Vector3 OffsetForBottomRight;
	[HideInInspector]
	public RibbonSide SideOfTheRibbon;
	public bool ResetSmallNumbersRotation = true;
	public GameObject TopRibbonImage;
	public GameObject BottomRibbonImage;
	public GameObject TopLeftRibbonImage;
	public GameObject TopRightRibbonImage;
	public GameObject BottomLeftRibbonImage;
	public GameObject BottomRightRibbonImage;

	public float ArcSpreadAngle = 1;
	public float ArcRadius = 1;
	/// <summary>
	/// Camera multiplier read in Awake; it stays 1 when no camera controller is found.
	/// </summary>
	float ScaleFactor = 1;
	public bool CanPrecise = true;
	public float DragTimeToStartSmooth = 0.075f;
	[HideInInspector]
	public Vector3 LastDragPostitionBeforeSmooth = new Vector3(99999, 99999, 99999);
	public List<GameObject> GamePadButtonContainers = new List<GameObject>();

	/// <summary>
	/// Joins the world list that UpdateNeedleRotation scans for finger ownership; OnDisable leaves
	/// it.
	/// </summary>
	void OnEnable()
	{
		CYEWorldController.Get().AllSquadSmoothCountControllers.Add(this);
	}

	void OnDisable()
	{
		// Unity's null check on the world controller skips the removal when that controller no
		// longer exists.
		if (CYEWorldController.Get())
		{
			CYEWorldController.Get().AllSquadSmoothCountControllers.Remove(this);
		}
	}

	void Awake()
	{
		// Scales the menu and its distances by the camera multiplier. With a multiplier of 2,
		// localScale, ArcRadius and FinalCountPosOffset all double, so the arc and the final count
		// offset grow with the buttons.
		CYECameraController cameraController = FindObjectOfType(typeof(CYECameraController)) as CYECameraController;
		if (cameraController)
		{
			ScaleFactor = cameraController.Multiplier;
			transform.localScale *= ScaleFactor;

			ArcRadius *= ScaleFactor;
			FinalCountPosOffset *= ScaleFactor;
		}
		Squad = null;
		FlagImage = FlagImageObject.GetComponent<Image>();

		// The needle stays hidden until UpdateNeedleRotation activates it.
		if (Needle)
		{
			Needle.SetActive(false);
		}
	}

	void Start()
	{
		// Inspector references take priority; the child lookups by name are only a fallback.
		if (!SliderObject)
		{
			SliderObject = transform.FindChild("Slider").gameObject;
		}
		if (!Needle)
		{
			Needle = transform.FindChild("Needle").gameObject;
		}

		// UpdateNeedleRotation saves this game state flag on the first smoothed count, so from
		// then on every new menu starts with the finger hint off.
		if(CYEGameStateController.Get().GameState.WasFirstSmoothControllByFinger)
		{
			DisableFinger();
		}
	}

	/// <summary>
	/// Builds the preset counts, with the total always first. Above 20 it either steps down in tens
	/// or gives total, halfway-above-ten and 10. At 20 or below it either counts down to 1 or gives
	/// total, half and 1.
	/// </summary>
	public static List<float> CreateNewListOfCounts(float total_people_count)
	{ 
		List<float> newList = new List<float>();
		float newAmountInSquad = total_people_count;
		// The number of tens in the total, rounded up: 35 gives 4. This bounds the step-down loop.
		int iterations = (int)(Mathf.Ceil(newAmountInSquad * 0.1f) * 10f * 0.1f);
		
		newList.Add(newAmountInSquad);
		int maxToAdd = 20;
		if (newAmountInSquad > maxToAdd)
		{
			if(CYEMainConfig.Get().InputSettings.RadialMenuTenHalfFull)
			{
				// Example with 36: (36 - 10) * 0.5 = 13, plus 10 gives [36, 23, 10].
				newList.Add(Mathf.Round((newAmountInSquad - 10) * 0.5f) + 10);
				newList.Add(10);
			}
			else
			{
				// Example with 35: 30 is added, leaving 25; then 20 leaves 15; then 10 leaves 5;
				// then 5 leaves 0, ending as [35, 30, 20, 10, 5].
				for (int i = 0; newAmountInSquad > 0 && i <= iterations; i++)
				{
					float nextValueToAdd = newAmountInSquad;
					if (nextValueToAdd > 10)
					{
						nextValueToAdd = Mathf.Floor(nextValueToAdd * 0.1f) * 10f;
					}

					// Skips only the first step when the total is already a multiple of ten. For
					// 30 this avoids a second 30 and gives [30, 20, 10].
					if (newAmountInSquad != total_people_count || Mathf.Floor(newAmountInSquad * 0.1f) * 10f != newAmountInSquad)
					{
						newList.Add(nextValueToAdd);
					}
					newAmountInSquad -= Mathf.Min(10, nextValueToAdd);
				}
			}
		}
		else
		{
			// Small totals count down one by one: 4 gives [4, 3, 2, 1], 1 gives [1] and 0 gives
			// [0]. With RadialMenuTenHalfFull this applies only up to 2.
			if(newAmountInSquad <= 4 && (!CYEMainConfig.Get().InputSettings.RadialMenuTenHalfFull || newAmountInSquad <= 2))
			{
				for (int i = (int)(newAmountInSquad) - 1; i > 0; i--)
				{
					newList.Add(i);
				}
			}
			else
			{
				if(newAmountInSquad <= maxToAdd)
				{
					// Example with 12: [12, 6, 1]. With RadialMenuTenHalfFull, 3 gives [3, 2, 1].
					newList.Add(Mathf.Round(newAmountInSquad * 0.5f));
					newList.Add(1);
				}
			}
		}

		return newList;
	}

	/// <summary>
	/// Sets the menu up for a drag entry. It can run again on the same object: the parts guarded by
	/// WasIni (pivot, placement, rotations, flag polygon) happen only on the first call, while
	/// counts, buttons and texts are refreshed every time.
	/// </summary>
	public void Ini(CYEInputModeGame input, CYEInputModeGame.DragEntry entry, Vector3 newDragPosition, float total_people_count, Transform parent, bool withNeedleUpdate = true)
	{
        // Without an input mode, a dragged squad or a flag image, nothing is set up and WasIni
        // stays as it was.
        if (input == null || !entry.DraggedSquad || !FlagImage)
        {
            return;
        }
		// Pad-driven menus bind to the first drag entry's ID, so a second pad drag cannot steer
		// this menu.
		if ( OnlyForInputID == -2 && entry != null && input.OwnerController.GetType() == typeof(CYEPadController))
		{
			OnlyForInputID = entry.ID;
		}
		InputModeGame = input;
		// Records this menu as the current one for the owning player on the world controller.
		if(input.OwnerController.OwningPlayer == CYE_PLAYER.PLAYER1)
		{
			CYEWorldController.Get().SquadSmoothCountControllerForPlayer1 = this;
		}
		else if(input.OwnerController.OwningPlayer == CYE_PLAYER.PLAYER2)
		{
			CYEWorldController.Get().SquadSmoothCountControllerForPlayer2 = this;
		}

		LastDragPostitionBeforeSmooth = Camera.main.WorldToScreenPoint(newDragPosition);
		Vector3 snapPos = CYEWorldController.Get().SnapToEveryTile(newDragPosition);
		ArcCenterAngle = 0;
		// Treats a band ArcRadius wide along each screen edge as near. Screen y grows upward, so y
		// at or above the maximum means the top edge. With a 1920x1080 screen and radius 150, the
		// point (1800, 1000) is top-right and gets 0.75 pi with BottomLeft; a point away from
		// every edge gets pi with Bottom.
		if (ArcCenterAngle == 0 && FitToScreenEdges)
		{
			Vector2 minDistanceFromCenter = new Vector2(ArcRadius, ArcRadius);
			Vector2 maxDistanceFromCenter = new Vector2(Screen.width - ArcRadius,
			                                            Screen.height - ArcRadius);

			if (LastDragPostitionBeforeSmooth.x >= maxDistanceFromCenter.x && LastDragPostitionBeforeSmooth.y >= maxDistanceFromCenter.y)
			{
				ArcCenterAngle = Mathf.PI * 0.75f;
				SideOfTheRibbon = RibbonSide.BottomLeft;
			}
			else if (LastDragPostitionBeforeSmooth.x <= minDistanceFromCenter.x && LastDragPostitionBeforeSmooth.y <= minDistanceFromCenter.y)
			{
				ArcCenterAngle = -Mathf.PI / 4;
				SideOfTheRibbon = RibbonSide.TopRight;
			}
			else if (LastDragPostitionBeforeSmooth.x <= minDistanceFromCenter.x && LastDragPostitionBeforeSmooth.y >= maxDistanceFromCenter.y)
			{
				ArcCenterAngle = -Mathf.PI * 0.75f;
				SideOfTheRibbon = RibbonSide.BottomRight;
			}
			else if (LastDragPostitionBeforeSmooth.x >= maxDistanceFromCenter.x && LastDragPostitionBeforeSmooth.y <= minDistanceFromCenter.y)
			{
				ArcCenterAngle = Mathf.PI / 4;
				SideOfTheRibbon = RibbonSide.TopLeft;
			}
			else if (LastDragPostitionBeforeSmooth.x <= minDistanceFromCenter.x)
			{
				ArcCenterAngle = -Mathf.PI / 2;
				SideOfTheRibbon = RibbonSide.TopRight;
			}
			else if (LastDragPostitionBeforeSmooth.x >= maxDistanceFromCenter.x)
			{
				ArcCenterAngle = Mathf.PI / 2;
				SideOfTheRibbon = RibbonSide.TopLeft;
			}
			else if (LastDragPostitionBeforeSmooth.y >= maxDistanceFromCenter.y)
			{
				ArcCenterAngle = Mathf.PI;
				SideOfTheRibbon = RibbonSide.Bottom;
			}
			else if (LastDragPostitionBeforeSmooth.y <= minDistanceFromCenter.y)
			{
				ArcCenterAngle = 0f;
				SideOfTheRibbon = RibbonSide.Top;
			}
			else
			{
				ArcCenterAngle = Mathf.PI;
				SideOfTheRibbon = RibbonSide.Bottom;
			}

			// Hides every ribbon first, so exactly the one matching SideOfTheRibbon is shown
			// afterwards, or none if its image is unassigned.
			if (TopRibbonImage)
			{
				TopRibbonImage.SetActive(false);
			}
			if (BottomRibbonImage)
			{
				BottomRibbonImage.SetActive(false);
			}
			if (TopLeftRibbonImage)
			{
				TopLeftRibbonImage.SetActive(false);
			}
			if (TopRightRibbonImage)
			{
				TopRightRibbonImage.SetActive(false);
			}
			if (BottomLeftRibbonImage)
			{
				BottomLeftRibbonImage.SetActive(false);
			}
			if (BottomRightRibbonImage)
			{
				BottomRightRibbonImage.SetActive(false);
			}

			switch (SideOfTheRibbon)
			{
				case RibbonSide.None:
					break;
				case RibbonSide.Top:
					if (TopRibbonImage)
					{
						TopRibbonImage.SetActive(true);
					}
					break;
				case RibbonSide.Bottom:
					if (BottomRibbonImage)
					{
						BottomRibbonImage.SetActive(true);
					}
					break;
				case RibbonSide.TopLeft:
					if (TopLeftRibbonImage)
					{
						TopLeftRibbonImage.SetActive(true);
					}
					break;
				case RibbonSide.TopRight:
					if (TopRightRibbonImage)
					{
						TopRightRibbonImage.SetActive(true);
					}
					break;
				case RibbonSide.BottomLeft:
					if (BottomLeftRibbonImage)
					{
						BottomLeftRibbonImage.SetActive(true);
					}
					break;
				case RibbonSide.BottomRight:
					if (BottomRightRibbonImage)
					{
						BottomRightRibbonImage.SetActive(true);
					}
					break;
			}
				
			FlagImage.GetComponent<Image>().SetNativeSize();
		}


		// Each count locker re-evaluates now that a new menu is set up.
		foreach(CYECountLocker countLocker in CYEWorldController.Get().AllCountLockers)
		{
			countLocker.UpdateLock();
		}

        // In local versus play, a pad-driven menu's parent gets CYEGraphicIgnoreRaycast, unless
        // that parent is the in-game UI or story map root.
        if (input != null && input.OwnerController && CYEGameStateController.LocalMultiplayerState == CYEGameStateController.LocalMultiplayerStates.VersusHuman)
        {            
            CYEPadController pad = null;            
			if(input.OwnerController.GetType() == typeof(CYEPadController))
			{
				pad = (CYEPadController)input.OwnerController;
            }
            
			if(pad)
            {
			    if (transform.parent != null && ( ! CYEIngameUI.Get() || transform.parent != CYEIngameUI.Get().transform))
                {
                    if (!CYEStoryMapUI.Get() || transform.parent != CYEStoryMapUI.Get().transform)
                    {
						CYEGraphicIgnoreRaycast ignoreRaycast = transform.parent.gameObject.GetComponent<CYEGraphicIgnoreRaycast>();
						if (!ignoreRaycast)
						{
							ignoreRaycast = transform.parent.gameObject.AddComponent<CYEGraphicIgnoreRaycast>();
						}
					}
                }
            }
		}
	
		// Buttons marked CYEGraphicIgnoreRaycast get transparent text. Those after button 0 are
		// counted to decide whether the ribbon layout can be used.
		int ignoredButtons = 0;
		if (PredefinedListOfButtons.Count > 0)
		{
			foreach (CYESquadCountButtonController button in PredefinedListOfButtons)
			{
				if (button)
				{
					CYEGraphicIgnoreRaycast ignoreRaycast = button.GetComponent<CYEGraphicIgnoreRaycast>();
					if (ignoreRaycast && button != PredefinedListOfButtons[0])
					{
						++ignoredButtons;
					}
					Text buttonText = button.GetComponentInChildren<Text>();
					if (buttonText)
					{
						if (ignoreRaycast)
						{
							buttonText.color = new Color(1, 1, 1, 0);
						}
						else
						{
							// Before smoothing, the hovered button shows white text; once
							// smoothing runs with a pressed button, every text uses its default
							// color.
							if (!CurrentPressedButton || TimeFromLastSmooth < DragTimeToStartSmooth)
							{
								if (button.isHover)
								{
									buttonText.color = Color.white;
								}
								else
								{
									buttonText.color = button.DefaultTextColor;
								}
							}
							else
							{
								buttonText.color = button.DefaultTextColor;
							}
						}
					}
				}
			}
		}


		// With three or more ignored side buttons, no ribbon is drawn. Button 0's box collider
		// becomes a square of its width, so only that button remains a target.
		if (ignoredButtons >= 3 && SideOfTheRibbon != RibbonSide.None)
		{
			if (TopRibbonImage)
			{
				TopRibbonImage.SetActive(false);
			}
			if (BottomRibbonImage)
			{
				BottomRibbonImage.SetActive(false);
			}
			if (TopLeftRibbonImage)
			{
				TopLeftRibbonImage.SetActive(false);
			}
			if (TopRightRibbonImage)
			{
				TopRightRibbonImage.SetActive(false);
			}
			if (BottomLeftRibbonImage)
			{
				BottomLeftRibbonImage.SetActive(false);
			}
			if (BottomRightRibbonImage)
			{
				BottomRightRibbonImage.SetActive(false);
			}
			SideOfTheRibbon = RibbonSide.None;

			PredefinedListOfButtons[0].GetComponent<BoxCollider2D>().size = new Vector2(PredefinedListOfButtons[0].GetComponent<BoxCollider2D>().size.x, PredefinedListOfButtons[0].GetComponent<BoxCollider2D>().size.x);
		}

		if (!WasIni)
		{
			// The pivot is fixed on the first Ini only, so later refreshes keep the menu where it
			// first opened.
			PivotPostition = Camera.main.WorldToScreenPoint(snapPos + CYEWorldController.Rotate2DPointAroundPivot(ArcPosOffset, Vector3.zero, ArcCenterAngle));
		}
		
		TimeFromLastSmooth = 0;
		Squad = entry.DraggedSquad;
		Entry = entry;

		Vector3 snapPosFullValue = Vector3.zero;
		OriginalPeopleToSend = total_people_count;
		listOfCounts.Clear();
		// listOfCounts is replaced by a new list, so earlier references to the old list are not
		// updated.
		listOfCounts = CYESquadSmoothCountController.CreateNewListOfCounts(total_people_count);
		
		listOfButtons.Clear();
		Vector3 position = new Vector3(Mathf.Ceil(PivotPostition.x), Mathf.Ceil(PivotPostition.y), 0);
		if (PredefinedListOfButtons.Count > 0)
		{
			if (!WasIni)
			{
				transform.position = PivotPostition;
			}
			int prevCountIndex = -1;

			CYESquadCountButtonController prevButtonLabel = null;
			for (int i = 0; i < PredefinedListOfButtons.Count; ++i)
			{
				CYESquadCountButtonController button = PredefinedListOfButtons[i];
				if(!button)
				{
					continue;
				}
				button.gameObject.SetActive(true);
				// Button 0 and button 1 both take the total, and button i takes count i-1, clamped
				// to the last count. With 4 buttons and [12, 6, 1] the labels are 12, 12, 6, 1.
				int newCountIndex = Mathf.Clamp(i, 0, listOfCounts.Count-1);
				if (i == 0)
				{
					snapPosFullValue = position;
					if (withNeedleUpdate)
					{
						button.isHover = true;
					}
					newCountIndex = 0;
				}
				else
				{
					newCountIndex = Mathf.Clamp(i - 1, 0, listOfCounts.Count-1);
				}

				// When clamping repeats a count, the earlier button with that count is hidden and
				// the later one kept. With [2, 1] and 4 buttons, button 2 is hidden and button 3
				// shows 1.
				if (newCountIndex == prevCountIndex)
				{
					if(prevButtonLabel)
					{
						prevButtonLabel.gameObject.SetActive(false);
					}
				}
				button.AttachedSquad = entry.DraggedSquad;
				button.AttachedDragEntry = entry;
				button.InputMode = input;
				button.SquadCountToSent = listOfCounts[newCountIndex];
				button.transform.SetParent(parent, true);
				Selectable selectable = button.GetComponent<Selectable>();
				
				if (selectable)
				{
					// Unless tap-tap mode is on, only button 0 accepts clicks at first.
					if(!CYEMainConfig.Get().InputSettings.RadialMenuTapTap)
					{
						selectable.interactable = (i == 0);
					}
					Text buttonText = selectable.GetComponentInChildren<Text>();
					if (buttonText)
					{
						buttonText.text = button.SquadCountToSent.ToString();
					}
				}
				Text text = button.GetComponentInChildren<Text>();

				// With CeilingDisplayedSquadCount the label shows the rounded-up count, while
				// SquadCountToSent keeps the raw value.
				text.text = (CYEMainConfig.Get().DebugSettings.CeilingDisplayedSquadCount ? Mathf.Ceil(listOfCounts[newCountIndex]) : listOfCounts[newCountIndex]).ToString();
				listOfButtons.Add(button);
				// prevCountIndex tracks only side buttons, so button 1 sharing index 0 with button
				// 0 is never hidden.
				if(newCountIndex > 0)
				{
					prevButtonLabel = button;
					prevCountIndex = newCountIndex;
				}
			}

			if (!WasIni)
			{
				// For the bottom ribbons the layout is upside down, so texts are turned 180
				// degrees. The count text on the needle is hidden.
				if(SideOfTheRibbon == RibbonSide.Bottom
				|| SideOfTheRibbon == RibbonSide.BottomLeft
				|| SideOfTheRibbon == RibbonSide.BottomRight)
				{
					if (SmoothCountDisplay
					&& SmoothCountDisplay.transform.parent == Needle.transform)
					{

						Text smoothCountText = SmoothCountDisplay.GetComponentInChildren<Text>();
						if (smoothCountText)
						{
							smoothCountText.enabled = false;
						}
					}

					if (SmoothCountDisplay)
					{
						Text[] texts = SmoothCountDisplay.GetComponentsInChildren<Text>(true);
						if (texts.Length > 0)
						{
							foreach (Text aText in texts)
							{
								// ToEuler gives radians, hence the conversion before
								// Quaternion.Euler, which takes degrees.
								aText.transform.rotation = Quaternion.Euler(0, 0, (180 + SmoothCountDisplay.transform.rotation.ToEuler().z*Mathf.Rad2Deg));
							}
						}
					}

					for (int i = 1; i < PredefinedListOfButtons.Count; ++i)
					{
						Text[] texts = PredefinedListOfButtons[i].GetComponentsInChildren<Text>(true);
						if (texts.Length > 0)
						{
							foreach (Text aText in texts)
							{
								aText.transform.rotation = Quaternion.Euler(0, 0, (aText.transform.rotation.ToEuler().z*Mathf.Rad2Deg + 180));
							}
						}
					}
				}
			}


			if (!WasIni)
			{
				if (transform.parent)
				{
					// Moves the buttons onto the chosen ribbon's placement points, then shifts the
					// whole parent by that side's offset scaled by the UI scale.
					switch (SideOfTheRibbon)
					{
						case RibbonSide.None:
							ResetButtonPlacement(BottomRibbonImage);
							if(!WasIni)
							{
								transform.parent.transform.position += OffsetForNone * CYEWorldController.Get().UIScaleFactor;
							}
							break;
						case RibbonSide.Top:
							ResetButtonPlacement(TopRibbonImage);
							if(!WasIni)
							{
								transform.parent.transform.position += OffsetForTop * CYEWorldController.Get().UIScaleFactor;
							}
							break;
						case RibbonSide.Bottom:
							ResetButtonPlacement(BottomRibbonImage, true);
							if(!WasIni)
							{
								transform.parent.transform.position += OffsetForBottom * CYEWorldController.Get().UIScaleFactor;
							}
							break;
						case RibbonSide.TopLeft:
							ResetButtonPlacement(TopLeftRibbonImage);
							if(!WasIni)
							{
								transform.parent.transform.position += OffsetForTopLeft * CYEWorldController.Get().UIScaleFactor;
							}
							break;
						case RibbonSide.TopRight:
							ResetButtonPlacement(TopRightRibbonImage);
							if(!WasIni)
							{
								transform.parent.transform.position += OffsetForTopRight * CYEWorldController.Get().UIScaleFactor;
							}
							break;
						case RibbonSide.BottomLeft:
							ResetButtonPlacement(BottomLeftRibbonImage, true);
							if(!WasIni)
							{
								transform.parent.transform.position += OffsetForBottomLeft * CYEWorldController.Get().UIScaleFactor;
							}
							break;
						case RibbonSide.BottomRight:
							ResetButtonPlacement(BottomRightRibbonImage, true);
							if(!WasIni)
							{
								transform.parent.transform.position += OffsetForBottomRight * CYEWorldController.Get().UIScaleFactor;
							}
							break;
					}
				}

				// Runs after the bottom-side flip and sets the side button texts and gamepad
				// containers back to upright.
				if (ResetSmallNumbersRotation)
				{
					for (int i = 1; i < PredefinedListOfButtons.Count; ++i)
					{
						Text[] texts = PredefinedListOfButtons[i].GetComponentsInChildren<Text>(true);
						if (texts.Length > 0)
						{
							foreach (Text aText in texts)
							{
								aText.transform.rotation = Quaternion.Euler(0,0,0);
							}
						}
					}

					foreach(GameObject containerObj in GamePadButtonContainers)
					{
						if(containerObj)
						{
							containerObj.transform.rotation = Quaternion.Euler(0,0,0);
						}
					}
				}

				if (Needle)
				{
					// The needle now sits on the ribbon's PlaceNeedle point, so the pivot follows
					// it for later angle math.
					PivotPostition = Needle.transform.position;
				}

				FlagCollider = FlagImage.GetComponent<PolygonCollider2D>();
				List<Vector2> colliderPoints = new List<Vector2>();
				
				
				Vector2 arcCenter = Vector2.zero;
				
				// Button positions are turned into the flag's local units: offset from the flag,
				// divided by the UI scale, plus each collider's offset. Their average is the
				// centre that points are pushed away from.
				for (int i = 0; i < PredefinedListOfButtons.Count; ++i)
				{
					Vector2 posForCollider = new Vector2(PredefinedListOfButtons[i].transform.position.x, PredefinedListOfButtons[i].transform.position.y);
					
					posForCollider -= new Vector2(FlagImage.transform.position.x, FlagImage.transform.position.y);
					posForCollider /= CYEWorldController.Get().UIScaleFactor;
					posForCollider += PredefinedListOfButtons[i].GetComponent<Collider2D>().offset;
					
					arcCenter += posForCollider;
				}
				
				arcCenter /= PredefinedListOfButtons.Count;
				
				Vector2 p2 = Vector2.zero;
				// Runs one step past the last button and wraps i back to 0. This adds the midpoint
				// between the last button and button 0, which closes the polygon. The path
				// alternates button vertex and midpoint, giving twice as many points as buttons.
				for (int i = 0; i <= PredefinedListOfButtons.Count; ++i)
				{
					bool last = false;
					if (i == PredefinedListOfButtons.Count)
					{
						i = 0;
						last = true;
					}
					
					Vector2 p1 = new Vector2(PredefinedListOfButtons[i].transform.position.x, PredefinedListOfButtons[i].transform.position.y);
					
					p1 -= new Vector2(FlagImage.transform.position.x, FlagImage.transform.position.y);
					p1 /= CYEWorldController.Get().UIScaleFactor;
					p1 += PredefinedListOfButtons[i].GetComponent<Collider2D>().offset;

					// The expansion is half the prefab height times 1.8, and times 1.3 for the
					// vertex of button 0 alone. Midpoints next to button 0 are pushed 0.9 of this,
					// the others 1.4, so the polygon bulges between buttons.
					float expand = ((RectTransform)CYEMainConfig.Get().InputSettings.SquadSmoothCountButtonPrefab.transform).sizeDelta.y / 2 * 1.8f;
					if (p2 != Vector2.zero)
					{
						p2 = ((p1 + p2)*0.5f);
						Vector2 f = (p2 - arcCenter).normalized;
						if (i == 0 || i == 1)
						{
							p2 += f * expand * 0.9f;
						}
						else
						{
							p2 += f * expand * 1.4f;
						}
						colliderPoints.Add(p2);
					}
					
					if (last)
					{
						break;
					}
					
					// p2 keeps the unpushed centre, so the next midpoint lies between button
					// centres and not between pushed vertices.
					p2 = p1;
					if (i == 0)
					{
						expand = ((RectTransform)CYEMainConfig.Get().InputSettings.SquadSmoothCountButtonPrefab.transform).sizeDelta.y / 2 * 1.3f;
					}
					
					Vector2 p = (p1 - arcCenter).normalized;
					p1 += p * expand;
					colliderPoints.Add(p1);
				}
				
				FlagCollider.SetPath(0, colliderPoints.ToArray());
			}


		}
		else
		{
			// Without predefined buttons they are instantiated: one at the pivot for the total,
			// then one per count along the arc.
			if (Needle)
			{
				Needle.transform.position = Camera.main.WorldToScreenPoint(snapPos);
			}
			// Arc angles are in radians and centred on ArcCenterAngle. With 5 counts and a spread
			// of 10 degrees, the whole arc is 40 degrees, so count 0 sits at -20 and count 4 at
			// +20 degrees from the centre.
			float radianAngleStep = ArcSpreadAngle * Mathf.Deg2Rad;
			float fullRadianAngle = (listOfCounts.Count - 1) * ArcSpreadAngle * Mathf.Deg2Rad;
			for (int i = -1; i < listOfCounts.Count; ++i)
			{
				if (i == 0)
				{
					snapPosFullValue = position;
				}
				// Pass -1 is the centre button; it reuses count 0.
				if (i == -1)
				{
					position = new Vector3(PivotPostition.x, PivotPostition.y, 0);
				}
				else
				{
					float add = (i * radianAngleStep - fullRadianAngle * 0.5f + ArcCenterAngle);
					position = new Vector3(PivotPostition.x, PivotPostition.y + ArcRadius, 0);
					position = CYEWorldController.Rotate2DPointAroundPivot(position, PivotPostition, add);
				}
				int newCountIndex = Mathf.Max(i, 0);
				GameObject obj = Instantiate(CYEMainConfig.Get().InputSettings.SquadSmoothCountButtonPrefab, position, Quaternion.identity);
				obj.transform.parent = parent;
				obj.transform.localScale *= ScaleFactor;

				CYESquadCountButtonController button = obj.GetComponent<CYESquadCountButtonController>();
				Text text = obj.GetComponentInChildren<Text>();
				text.text = (CYEMainConfig.Get().DebugSettings.CeilingDisplayedSquadCount ? Mathf.Ceil(listOfCounts[newCountIndex]) : listOfCounts[newCountIndex]).ToString();
				if (i == -1)
				{
					// The centre button's collider is swapped for a 50-unit square trigger. The
					// button is moved to the screen point of the path's last position, and its
					// rect is divided by the scale so it looks the same size.
					Collider2D collider = obj.GetComponent<Collider2D>();

					if (collider)
					{
						Destroy(collider);
					}

					BoxCollider2D col = obj.AddComponent<BoxCollider2D>();

					col.isTrigger = true;
					float newSize = 50.0f;
					col.size = new Vector2(newSize, newSize);
					newSize /= obj.transform.localScale.x;
					
					obj.transform.position = Camera.main.WorldToScreenPoint(entry.Path[entry.Path.Count - 1]);
					obj.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newSize);
					obj.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newSize);
					if (withNeedleUpdate)
					{
						button.isHover = true;
					}
				}
				button.AttachedSquad = entry.DraggedSquad;
				button.AttachedDragEntry = entry;
				button.InputMode = input;
				button.SquadCountToSent = listOfCounts[newCountIndex];
				
				Selectable selectable = button.GetComponent<Selectable>();
				
				if (selectable && !CYEMainConfig.Get().InputSettings.RadialMenuTapTap)
				{
					// Unless tap-tap mode is on, only the centre button accepts clicks.
					selectable.interactable = (i == -1);
				}
				listOfButtons.Add(button);
			}
		}

		// The drag entry's labels show the full total until smoothing replaces them.
		foreach(Text text in Entry.TextElements)
		{
			if (CYEMainConfig.Get().DebugSettings.CeilingDisplayedSquadCount)
			{
				text.text = Mathf.Ceil(OriginalPeopleToSend).ToString();
			}
			else
			{
				text.text = OriginalPeopleToSend.ToString();
			}
		}

		// From here this holds the screen point of the snapped position; the smoothing checks
		// later compare it with screen positions.
		LastDragPostitionBeforeSmooth = Camera.main.WorldToScreenPoint(snapPos);
		// Both paths pass the pivot point here, so the needle starts aimed from the full-count
		// position.
		if (withNeedleUpdate)
		{
        	UpdateNeedleRotation(snapPosFullValue, Entry.ID);
		}
		WasIni = true;
	}
	
	/// <summary>
	/// Moves the needle and the first four predefined buttons onto named child transforms of the
	/// chosen ribbon image. Children that are missing leave their targets unchanged.
	/// </summary>
	void ResetButtonPlacement(GameObject buttonSet, bool inverse = false)
	{
		if (!buttonSet)
		{
			return;
		}
		Transform places = null;
		
		Transform placeNeedle = buttonSet.transform.FindChild("PlaceNeedle");
		if (placeNeedle && Needle)
		{
			Vector3 newPos = placeNeedle.position;
			Needle.transform.position = newPos;
			PivotPostition = newPos;

			if (SmoothCountDisplay)
			{
				CircleCollider2D[] circleColliders0 = placeNeedle.GetComponentsInChildren<CircleCollider2D>(true);
				
				if (circleColliders0.Length > 0)
				{
					CircleCollider2D[] circleColliders1 = SmoothCountDisplay.GetComponentsInChildren<CircleCollider2D>(true);
					
					if (circleColliders1.Length > 0)
					{
						// Sets the needle's vertical pivot so its rotation point lies the sum of
						// the two circle radii below the rect centre. Radii 20 and 30 on a
						// 200-high needle give 0.5 - 50/200 = 0.25.
						float colliderUnionSizeY = circleColliders0[0].radius + circleColliders1[0].radius;
						float p0 = -(colliderUnionSizeY / Needle.transform.GetComponent<RectTransform>().sizeDelta.y) + 0.5f;
						Needle.transform.GetComponent<RectTransform>().pivot = new Vector2(0.5f, p0);
					}
				}
			}
		}
		
		// Placement names map to buttons as BigMax to 0, A to 3, B to 2 and C to 1. Only the side
		// buttons get the extra 180 degrees on inverted ribbons.
		places = buttonSet.transform.FindChild("PlaceNumberBigMax");
		if (places)
		{
			PredefinedListOfButtons[0].transform.GetComponent<RectTransform>().position = new Vector3(places.position.x, places.position.y,
			                                                                                          PredefinedListOfButtons[0].transform.position.z);
			PredefinedListOfButtons[0].transform.GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, (places.rotation.ToEuler().z*Mathf.Rad2Deg));


		}

		places = buttonSet.transform.FindChild("PlaceNumberA");//3
		if (places)
		{
			PredefinedListOfButtons[3].transform.GetComponent<RectTransform>().position = new Vector3(places.position.x, places.position.y,
				PredefinedListOfButtons[3].transform.position.z);

			PredefinedListOfButtons[3].transform.GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, (places.rotation.ToEuler().z*Mathf.Rad2Deg) + (inverse ? 180 : 0));
		}

		places = buttonSet.transform.FindChild("PlaceNumberB");//2
		if (places)
		{
			PredefinedListOfButtons[2].transform.GetComponent<RectTransform>().position = new Vector3(places.position.x, places.position.y,
				PredefinedListOfButtons[2].transform.position.z);

			PredefinedListOfButtons[2].transform.GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, (places.rotation.ToEuler().z*Mathf.Rad2Deg) + (inverse ? 180 : 0));
		}

		places = buttonSet.transform.FindChild("PlaceNumberC");//1
		if (places)
		{
			PredefinedListOfButtons[1].transform.GetComponent<RectTransform>().position = new Vector3(places.position.x, places.position.y,
				PredefinedListOfButtons[1].transform.position.z);

			PredefinedListOfButtons[1].transform.GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, (places.rotation.ToEuler().z*Mathf.Rad2Deg) + (inverse ? 180 : 0));
		}
	}
	
	/// <summary>
	/// Touch handling applies only without a mouse, on touch hardware, and when there is no input
	/// mode or a non-pad owner. An input mode whose owner is missing gives false.
	/// </summary>
	bool CanCheckForTouch()
	{
		if (!Input.mousePresent && Input.touchSupported)
		{
			if (InputModeGame == null || (InputModeGame.OwnerController && InputModeGame.OwnerController.GetType() != typeof(CYEPadController)))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Releases the squad when the finger that owns smoothing lifts or disappears, because
	/// UpdateNeedleRotation is not reached for a finger that has left.
	/// </summary>
	void LateUpdate()
	{
		if (CanCheckForTouch())
		{
			if (SmoothControllTouchFingerID != -1)
			{
				bool isSomeTouch = false;
				bool trackedFingerFound = true;
				bool trackedFingerLifted = false;
				// With touches present, the owning finger must be found again. Ended or cancelled
				// touches do not count as active.
				if (Input.touchCount > 0)
				{
					trackedFingerFound = false;
					for (int i = 0; i < Input.touchCount; ++i)
					{
						if (Input.GetTouch(i).fingerId == SmoothControllTouchFingerID)
						{
							trackedFingerFound = true;
						}
						if (Input.GetTouch(i).phase == TouchPhase.Canceled || Input.GetTouch(i).phase == TouchPhase.Ended)
						{
							if (Input.GetTouch(i).fingerId == SmoothControllTouchFingerID && SmoothControllTouchFingerID != -1)
							{
								trackedFingerLifted = true;
							}
							// An ended or cancelled touch counts as no touch; the scan goes on to
							// the others.
							continue;
						}
						isSomeTouch = true;
					}
				}
				else
				{
					// With no touches at all, the finger counts as lifted and ownership is dropped
					// at once. The release below still happens because the flag was set first.
					if (SmoothControllTouchFingerID != -1)
					{
						trackedFingerLifted = true;
					}
					Debug.Log("Input.touchCount <= 0? SmoothControllTouchFingerID = -1");
					SmoothControllTouchFingerID = -1;
				}
				
				if (!trackedFingerFound || trackedFingerLifted)
				{
					// Release happens only once smoothing has started. It sends button 0's count,
					// which smoothing keeps up to date, and then removes the menu.
					if (listOfButtons.Count > 0 && listOfButtons[0] && TimeFromLastSmooth >= DragTimeToStartSmooth)
					{
						Debug.Log("ReleaseSquadMove SmoothControllTouchFingerID = -1");
						SmoothControllTouchFingerID = -1;
						listOfButtons[0].InputMode.ReleaseSquadMove(listOfButtons[0].SquadCountToSent, Entry);
						listOfButtons[0].DestroyAllSquadCountButtons();
						return;
					}
				}
				if (!isSomeTouch)
				{
					// Before smoothing starts, a finger with no active touch only loses ownership
					// and the menu stays open.
					if (listOfButtons.Count <= 0 || TimeFromLastSmooth < DragTimeToStartSmooth)
					{
						Debug.Log("!isSomeTouch...? SmoothControllTouchFingerID = -1");
						SmoothControllTouchFingerID = -1;
					}
				}
			}
		}
	}

	/// <summary>
	/// Hides the finger hint and stops the needle's animator; nothing here turns them back on.
	/// </summary>
	public void DisableFinger()
	{
		if(FingerPivot)
		{
			FingerPivot.SetActive(false);
		}
		if(Needle)
		{
			Animator animator = Needle.GetComponent<Animator>();
			if(animator)
			{
				animator.enabled = false;
			}
		}
	}


	/// <summary>
	/// Handles one pointer update: drops updates that belong elsewhere, sets panel hover, runs the
	/// ramp timer, maps the needle angle to a count, and releases the squad when the pointer lifts.
	/// Early returns leave the needle as it was.
	/// </summary>
	public void UpdateNeedleRotation(Vector3 newScreenPosition, int dragID, bool forceIsPanelHover = false)
	{
		if (OnlyForInputID != -2 && dragID != OnlyForInputID)
		{
			return;
		}
		LastScreenPosition = newScreenPosition;
		// With precise control off, only preset buttons remain: needle and count display are
		// hidden.
		if (!CanPrecise)
		{
			Needle.SetActive(false);
			SmoothCountDisplay.SetActive(false);
			return;
		}

		string debugString = "Touch ID: " + dragID;

		bool isSomeTouch = false;

		foreach (CYESquadSmoothCountController squadSmoothCountController in
		         CYEWorldController.Get().AllSquadSmoothCountControllers)
		{
			if (squadSmoothCountController.gameObject != gameObject)
			{
				// Only menus driven by a non-pad owner of our own owner type, or with no input
				// owner, are compared. If one of them already owns this finger or our tracked
				// finger, the update is theirs.
				if (squadSmoothCountController.InputModeGame == null ||
				    squadSmoothCountController.InputModeGame.OwnerController == null ||
				    (squadSmoothCountController.InputModeGame.OwnerController.GetType() != typeof(CYEPadController) &&
				    (InputModeGame == null || InputModeGame.OwnerController == null || InputModeGame.OwnerController.GetType() == squadSmoothCountController.InputModeGame.OwnerController.GetType())))
				{
					if ((dragID != -1 && squadSmoothCountController.SmoothControllTouchFingerID == dragID)
						||
						(SmoothControllTouchFingerID != -1 && squadSmoothCountController.SmoothControllTouchFingerID == SmoothControllTouchFingerID))
					{
						debugString += "\nReturn1";
						PrintInfo(debugString);
						return;
					}
				}
			}
		}
		if (InputModeGame != null)
		{
			for (int j = CYEWorldController.Get().AllInputControllers.Count - 1; j >= 0; --j)
			{
				CYEINPUTMODE mode = CYEWorldController.Get().AllInputControllers[j].GetCurrentMode();
				if (mode == CYEINPUTMODE.GAME)
				{
					CYEInputModeGame imGame =
						(CYEInputModeGame)CYEWorldController.Get().AllInputControllers[j].GetInputMode(mode);
					if (imGame != null)
					{
						CYEInputModeGame.DragEntry dragEntry = InputModeGame.GetDragEntry(dragID);
						// If this drag ID is dragging a different squad whose count buttons are on
						// screen, the update belongs to that squad's menu.
						if (dragEntry == null || dragEntry.DraggedSquad == null || dragEntry.DraggedSquad != Squad)
						{
							if (dragEntry != null && dragEntry.DraggedSquad && dragEntry.DraggedSquad != Squad &&
							    dragEntry.SquadCountButtonsParentObject &&
							    dragEntry.SquadCountButtonsParentObject.transform.childCount > 0)
							{
								debugString += "\nReturn1.1";
								PrintInfo(debugString);
								return;
							}
						}
					}
				}
			}
		}


		if (CanCheckForTouch())
		{
			// On touch devices, drag ID -1 is not a finger and is ignored.
			if (dragID == -1)
			{
				debugString += "\ndragID == -1";
				debugString += "\nReturn2";
				PrintInfo(debugString);
				return;
			}
			else
			{
				// After smoothing starts, only the owning finger may steer, and it still counts as
				// down unless its touch has ended or been cancelled.
				if (SmoothControllTouchFingerID != -1 && TimeFromLastSmooth >= DragTimeToStartSmooth)
				{
					if (dragID != SmoothControllTouchFingerID)
					{
						debugString += "\nReturn3";
						PrintInfo(debugString);
						return;
					}
					debugString += "\nCHECK IS PRESSED";

					for (int i = 0; i < Input.touchCount; ++i)
					{
						if (Input.GetTouch(i).fingerId == SmoothControllTouchFingerID)
						{
							if (Input.GetTouch(i).phase != TouchPhase.Canceled && Input.GetTouch(i).phase != TouchPhase.Ended)
							{
								debugString += "\nisSomeTouch = true for >= DragTimeToStartSmooth";
								isSomeTouch = true;
							}
						}
					}
				}
				else
				{ 
					// Before any finger owns the menu, this finger must be beginning or moving, so
					// a resting or finished touch does not start hover.
					if (SmoothControllTouchFingerID == -1 && Input.touchCount > 0)
					{
						for (int i = 0; i < Input.touchCount; ++i)
						{
							if (Input.GetTouch(i).fingerId == dragID)
							{
								if (Input.GetTouch(i).phase == TouchPhase.Began || Input.GetTouch(i).phase == TouchPhase.Moved)
								{ 
									debugString += "\nisSomeTouch = true for touchPhase. Began or Moved";
									isSomeTouch = true;
									break;
								}
							}
						}

						if (!isSomeTouch)
						{
							debugString += "\nisSomeTouch = false";
							debugString += "\nReturn2.1";
							PrintInfo(debugString);
							return;
						}
					}
				}
			}
		}


		// The needle math needs button 0, button 1 and the last button to exist. The smoothing
		// stage also reads buttons 2 and 3.
		if (listOfButtons.Count > 1 && Needle && listOfButtons[0] && listOfButtons[1] &&
			listOfButtons[listOfButtons.Count - 1])
		{
			bool isOneHover = false;
			bool isOneUnderMouse = false;
			CYESquadCountButtonController anyNextHoverButton = null;
			bool isHoverTouchFingerIDSameDragID = false;
			IsPanelHover = false;
			if (forceIsPanelHover)
			{
				IsPanelHover = true;
			}
			for (int i = 0; i < listOfButtons.Count; ++i)
			{
				CYESquadCountButtonController button = listOfButtons[i];
				// The hover scan records whether button 0 is hovered, the last hovered side
				// button, any pressed button, and whether the panel counts as hovered.
				if (button.isHover || button.isDown)
				{
					isOneUnderMouse = true;
					if (!isHoverTouchFingerIDSameDragID)
					{
						if (CanCheckForTouch())
						{
							CYECanvasRaycastFilter raycastFilter = button.GetComponent<CYECanvasRaycastFilter>();
							if (raycastFilter != null)
							{
								for (int k = 0; k < Input.touchCount; ++k)
								{
									if (Input.GetTouch(k).fingerId == dragID)
									{
										if (raycastFilter.IsRaycastLocationValid(
											Input.GetTouch(k).position, Camera.main))
										{
											debugString += "\nisHoverTouchFingerIDSameDragID for dragID: " + dragID;
											isHoverTouchFingerIDSameDragID = true;
											break; //k
										}
									}

								}
							}
						}
						else
						{
							isHoverTouchFingerIDSameDragID = true;
						}
					}

					if (button.isHover)
					{
						if (button == listOfButtons[0])
						{
							isOneHover = true;
						}
						else
						{
							anyNextHoverButton = button;
						}

						IsPanelHover = true;
					}

					if (button.isDown)
					{
						CurrentPressedButton = button;
					}
				}
			}

			Vector3 calculatedPos = newScreenPosition;
			// Before smoothing, a pressed button stands in for the pointer so the needle aims at
			// that button.
			if (CurrentPressedButton && TimeFromLastSmooth < DragTimeToStartSmooth)
			{
				calculatedPos = CurrentPressedButton.transform.position;
			}

			Vector3 delta = new Vector3(0,0,0);

			// A pointer on the far side of the line through buttons 1 and 3 is pulled back.
			// Example with button 1 at (100,0), button 3 at (-100,0) and button 2 at (0,50): the
			// point (20,-30) is 20 from the axis, within the half-width of 100, so it moves up 30
			// onto the line at (20,0).
			if (TimeFromLastSmooth >= DragTimeToStartSmooth)
			{
				Vector3 posA = listOfButtons[3].transform.position;
				Vector3 posB = listOfButtons[1].transform.position;
				
				float currentDist = (calculatedPos - listOfButtons[2].transform.position).magnitude;
				Vector3 center = (posB + posA) * 0.5f;
				Vector3 posC = center - (listOfButtons[2].transform.position - center);
				calculatedPos.z = center.z;
				float newDist = (calculatedPos - posC).magnitude;
				if (newDist < currentDist)
				{
					Vector3 dir1 = (center - posC).normalized;
					Vector3 dir2 = (posB - posA).normalized;
					
					float distance = Vector3.Cross(dir2, calculatedPos - center).magnitude;
					float distance1 = Vector3.Cross((listOfButtons[2].transform.position - center).normalized, calculatedPos - center).magnitude;
					float maxDist = (center - posB).magnitude;
					float scaleFactor = maxDist * 1.75f;

					if (distance1 <= scaleFactor)
					{
						// Beyond the half-width but within 1.75 of it, a point nearer button 3 is
						// pulled toward it by a share that falls to zero at the outer limit. The
						// point (-130,-30) gets 0.6 of (130,30), ending at (-52,-12); a point
						// nearer button 1 is left as it is.
						if (distance1 > maxDist)
						{
							Vector3 newDir2 = posA - calculatedPos;
							float newDist1 = newDir2.magnitude;
							Vector3 newDir3 = posB - calculatedPos;
							float newDist2 = newDir3.magnitude;
							if (newDist1 < newDist2)
							{
								float newScaleFacor = (scaleFactor - distance1) / (scaleFactor - maxDist);
								delta = newDir2 * newScaleFacor;
							}
						}
						else
						{
							delta = dir1 * distance;
						}
					}
				}
			}

			calculatedPos.z = Needle.transform.position.z;
			// The point is rotated back by the arc angle, so the angle is measured as if the arc
			// faced its default direction. Angles from ToEuler are in radians.
			Vector3 perpendicularPoint = CYEWorldController.Rotate2DPointAroundPivot(calculatedPos + delta,
																					 Needle.transform.position,
																					 -ArcCenterAngle);
			float newAngle = Quaternion.FromToRotation(new Vector3(0, 1, 0), Needle.transform.position - perpendicularPoint).ToEuler().z;
			
			
			float minAngle = newAngle;
			// Button 1 and the last button give the two ends of the allowed angle range. Bottom
			// ribbons swap them so prevMaxAngle stays the lower bound used by the clamp.
			Vector3 minAnglePosition = CYEWorldController.Rotate2DPointAroundPivot(listOfButtons[listOfButtons.Count - 1].transform.position,
			                                                                       Needle.transform.position,
			                                                                       -ArcCenterAngle);
			float prevMinAngle = Quaternion.FromToRotation(new Vector3(0, 1, 0),
			                                               Needle.transform.position - minAnglePosition).ToEuler().z;
			Vector3 maxAnglePosition = CYEWorldController.Rotate2DPointAroundPivot(listOfButtons[1].transform.position,
			                                                                       Needle.transform.position,
			                                                                       -ArcCenterAngle);
			float prevMaxAngle = Quaternion.FromToRotation(new Vector3(0, 1, 0),
			                                               Needle.transform.position - maxAnglePosition).ToEuler().z;
			if (SideOfTheRibbon == RibbonSide.Bottom || SideOfTheRibbon == RibbonSide.BottomLeft || SideOfTheRibbon == RibbonSide.BottomRight)
			{
				float p2 = prevMinAngle;
				prevMinAngle = prevMaxAngle;
				prevMaxAngle = p2;
			}

			// Width of the last button, used to widen the radius hit test and to keep the
			// cursor-following count on screen.
			float expand = ((RectTransform)listOfButtons[listOfButtons.Count - 1].transform).sizeDelta.x * ScaleFactor;
			float radianAngleStep = ArcSpreadAngle * 0.8f * Mathf.Deg2Rad;
			calculatedPos.z = PivotPostition.z;

			if(FlagCollider)
			{
				// Uses the flag polygon first, then the count display's own collider, so hovering
				// the floating number keeps the panel active.
				if (!IsPanelHover)
				{
					IsPanelHover = GetIsPanelHover(newScreenPosition);
				}
				if (!IsPanelHover && SmoothCountDisplay && SmoothCountDisplay.GetComponent<Collider2D>())
				{
					if (SmoothCountDisplay.GetComponent<Collider2D>().OverlapPoint(newScreenPosition))
					{
						IsPanelHover = true;
					}
				}
			}
			else
			{
				// Without a polygon, hover means inside ArcRadius plus 0.8 of a button width and
				// within the arc's angles widened by 0.8 of a spread step.
				if (((calculatedPos - PivotPostition).magnitude < ArcRadius + expand*0.8f) && newAngle >= prevMaxAngle - radianAngleStep &&
				    newAngle <= prevMinAngle + radianAngleStep)
				{
					IsPanelHover = true;
				}
			}

			if (IsPanelHover)
			{
				LastPositionForHoverPanel = newScreenPosition;
			}

			bool canIncreaseTimer = false;
			if (Input.GetMouseButton(0) || isSomeTouch || forceIsPanelHover)
			{
				// Moving over the panel, away from button 0, lets the timer grow once the pointer
				// is more than 2 pixels from where hovering began, or 3 with a pressed button.
				if (IsPanelHover && !isOneHover)
				{
					if ((LastDragPostitionBeforeSmooth - newScreenPosition).magnitude > ((CurrentPressedButton)?3:2))
					{
						canIncreaseTimer = true;
					}
					DisableFinger();
				}
				else if (!isOneUnderMouse && TimeFromLastSmooth < DragTimeToStartSmooth)
				{
					if (TimeFromLastSmooth < DragTimeToStartSmooth)
					{
						prevMinAngle = prevMaxAngle;
					}
					TimeFromLastSmooth -= Mathf.Clamp(Time.deltaTime, 0, 0.033333335f)* 1.5f;
					if (TimeFromLastSmooth < 0.0f)
					{
						TimeFromLastSmooth = 0;
					}
				}
			}

			// Before smoothing, a hovered side button collapses the range to its own angle, so the
			// needle points straight at it.
			if (anyNextHoverButton && TimeFromLastSmooth < DragTimeToStartSmooth)
			{
				Vector3 position = CYEWorldController.Rotate2DPointAroundPivot(anyNextHoverButton.transform.position, Needle.transform.position, -ArcCenterAngle);


				prevMaxAngle = prevMinAngle = 
				Quaternion.FromToRotation(new Vector3(0, 1, 0), Needle.transform.position - position).ToEuler().z;
			}

			TimeFromLastSmooth = Mathf.Clamp(TimeFromLastSmooth, 0,2);
			minAngle = Mathf.Clamp(newAngle, prevMaxAngle, prevMinAngle);
			// Stores the starting point once per hover, so small jitter does not keep restarting
			// the movement check.
			if (TimeFromLastSmooth < DragTimeToStartSmooth && !IsSavedPrevPos)
			{
				LastDragPostitionBeforeSmooth = newScreenPosition;
				IsSavedPrevPos = true;
			}
			// Frame time is capped at 1/30 s. With the default 0.075, it takes 5 frames at 60 fps
			// and 3 frames at 20 fps or slower. On crossing the threshold, this finger claims the
			// menu if none owns it.
			if (TimeFromLastSmooth < DragTimeToStartSmooth && canIncreaseTimer && IsPanelHover)
			{
				TimeFromLastSmooth += Mathf.Clamp(Time.deltaTime, 0, 0.033333335f);
				debugString += "\nTimeFromLastSmooth = " + TimeFromLastSmooth;
				
				if (SmoothControllTouchFingerID == -1 && TimeFromLastSmooth >= DragTimeToStartSmooth)
				{
					debugString += "\nSmoothControllTouchFingerID = dragID1";
					SmoothControllTouchFingerID = dragID;
				}
			}
			
			debugString += "\nSmoothControllTouchFingerID: " + SmoothControllTouchFingerID;
			debugString += "\nTimeFromLastSmooth: " + TimeFromLastSmooth;
			debugString += "\nisSomeTouch: " + isSomeTouch;
			debugString += "\nisSomeHover: " + isOneUnderMouse;
			debugString += "\nisPanelHover: " + IsPanelHover;
			debugString += "\nisHoverTouchFingerIDSameDragID: " + isHoverTouchFingerIDSameDragID;
			
			debugString += "\ncanIncreaseTimer: " + canIncreaseTimer;
			debugString += "\nEntry.LabelFlag: " + Entry.LabelFlag;
			
			debugString += "\nmaxAngle - minAngle > 0: " + (prevMinAngle - prevMaxAngle > 0);
			
			bool isSmoothCountApplied = false;
			if (TimeFromLastSmooth >= DragTimeToStartSmooth)
			{
				if (isOneUnderMouse || IsPanelHover || Needle.GetActive())
				{
					if (Entry.LabelFlag && prevMinAngle - prevMaxAngle > 0)
					{
						debugString += "\nStartDrag... ";
						if (SmoothControllTouchFingerID == -1)
						{
							if (IsPanelHover)
							{
								debugString += "\nSmoothControllTouchFingerID = dragID2";
								SmoothControllTouchFingerID = dragID;
							}
							else
							{
								debugString += "\nReturn4";
								PrintInfo(debugString);
								return;
							}
						}

						// Resets the start point to far away, so if the timer falls back, the next
						// hover passes the movement check at once.
						LastDragPostitionBeforeSmooth.Set(99999,99999,99999);
						Text text = listOfButtons[listOfButtons.Count - 1].GetComponentInChildren<Text>();
						// Gives the needle's share of the way between the two end angles. It is 0
						// at the last button and 1 at button 1 on top ribbons. Past the last
						// button it goes negative on top ribbons and becomes 1 on bottom ones. It
						// is capped at 1.
						float distance = Mathf.Abs((newAngle - prevMinAngle)/(prevMinAngle - prevMaxAngle));
						if(SideOfTheRibbon == RibbonSide.Bottom
						|| SideOfTheRibbon == RibbonSide.BottomLeft
						|| SideOfTheRibbon == RibbonSide.BottomRight)
						{
							distance = 1-distance;
							if(newAngle > prevMinAngle)
							{
								distance = 1;
							}
						}
						else
						{
							if(newAngle > prevMinAngle)
							{
								distance = -Mathf.Abs(distance);
							}
						}

						distance = Mathf.Min (distance, 1);

						bool isBackwardDrag = distance < 0;

						if(isBackwardDrag && listOfButtons[listOfButtons.Count - 1].SquadCountToSent == 10)
						{
							// When the smallest button is 10, dragging past it counts down over
							// 0.7 of the range. A distance of -0.35 gives 10 - 5 = 5, and -0.7 or
							// beyond gives 0, clamped to 1.
							SmoothPeopleToSend = Mathf.Clamp(Mathf.Ceil(10 - 10*Mathf.Clamp(-distance, 0, 0.7f)/0.7f), 1, CYEMainConfig.Get().GameplaySettings.PeopleCapPerSquad);
						}
						else
						{
							// Interpolates between the two end counts, rounds up, and clamps to
							// between 1 and the squad cap. With 35 and 5 at distance 0.5, ceil(15
							// + 5) = 20.
							SmoothPeopleToSend = Mathf.Clamp(Mathf.Ceil(
							        distance *
							        (listOfButtons[1].SquadCountToSent -
							         listOfButtons[listOfButtons.Count - 1].SquadCountToSent) +
							        listOfButtons[listOfButtons.Count - 1].SquadCountToSent), 1, CYEMainConfig.Get().GameplaySettings.PeopleCapPerSquad);
						}
						float numberOfRealPeople = CYEMainConfig.Get().DebugSettings.CeilingDisplayedSquadCount
							? Mathf.Ceil(
							SmoothPeopleToSend)
							: SmoothPeopleToSend;
						if (numberOfRealPeople < 1)
						{
							numberOfRealPeople = 1;
						}

						// With no mouse button, no active touch and no joystick connected, the
						// squad is sent with the smoothed count and the menu is removed.
						if (!Input.GetMouseButton(0) && !isSomeTouch && Input.GetJoystickNames().Length <= 0)
						{
							listOfButtons[0].InputMode.ReleaseSquadMove(numberOfRealPeople, Entry);
							listOfButtons[0].DestroyAllSquadCountButtons();
							debugString += "\nReturn5";
							PrintInfo(debugString);
							return;
						}
						else
						{
							foreach(Text t in Entry.TextElements)
							{
								t.text = numberOfRealPeople.ToString();
							}
							// Button 0 now carries the smoothed count, so a later release through
							// button 0 or LateUpdate sends that value.
							text = listOfButtons[0].GetComponentInChildren<Text>();
							text.text = (numberOfRealPeople).ToString();
							PrevCountToSend = listOfButtons[0].SquadCountToSent;
							listOfButtons[0].SquadCountToSent = numberOfRealPeople;
							SmoothCountDisplay.SetActive(true);

							if (SliderObject)
							{
								// Slides to button 1's x at distance 1 and to the last button's x
								// at distance 0.
								SliderObject.transform.position =
									new Vector3((((listOfButtons[1].transform.position.x) + (listOfButtons[listOfButtons.Count - 1].transform.position.x - listOfButtons[1].transform.position.x) * (1 - distance))),
									            SliderObject.transform.position.y,
									            SliderObject.transform.position.z);
							}

							if (Needle && SmoothCountDisplay.transform.parent == Needle.transform)
							{
							}
							else if(CountDisplayFollowCursorInsteadNeedle)
							{
								SmoothCountDisplay.transform.position = calculatedPos + FinalCountPosOffset;

								// The following count is kept half a button width inside the
								// screen edges.
								Vector2 minDistanceFromScreenCenter = new Vector2(expand*0.5f, expand*0.5f);
								Vector2 maxDistanceFromScreenCenter = new Vector2(Screen.width - expand*0.5f, Screen.height - expand*0.5f);
								SmoothCountDisplay.transform.position = new Vector3(Mathf.Clamp(SmoothCountDisplay.transform.position.x,
								                                                                minDistanceFromScreenCenter.x,
								                                                                maxDistanceFromScreenCenter.x),
								                                                    Mathf.Clamp(SmoothCountDisplay.transform.position.y,
								                                                                minDistanceFromScreenCenter.y,
								                                                                maxDistanceFromScreenCenter.y), 0);
							}
							else
							{
								SmoothCountDisplay.transform.position = new Vector3((((listOfButtons[1].transform.position.x) + (listOfButtons[listOfButtons.Count - 1].transform.position.x - listOfButtons[1].transform.position.x) * (1 - distance))),
								                                                    SmoothCountDisplay.transform.position.y,
								                                                    SmoothCountDisplay.transform.position.z);
							 }
							Text smoothCountText = SmoothCountDisplay.GetComponentInChildren<Text>();
							if (smoothCountText)
							{
								smoothCountText.text = (numberOfRealPeople).ToString();
							}
							// All buttons stop taking clicks with no fade. Apart from button 0,
							// button 1 and the last button, their images, texts and the gamepad
							// containers are hidden.
							foreach (CYESquadCountButtonController button in listOfButtons)
							{
								if (!button)
								{
									continue;
								}

								Selectable selectable = button.GetComponent<Selectable>();
								if (selectable)
								{
									selectable.interactable = false;
									ColorBlock colors = selectable.colors;
									colors.fadeDuration = 0;
									selectable.colors = colors;
								}
								if (button == listOfButtons[0] || button == listOfButtons[1]
								    || button == listOfButtons[listOfButtons.Count - 1])
								{
									continue;
								}


								selectable.GetComponent<Image>().enabled = false;
								if (button)
								{
									text = button.GetComponentInChildren<Text>();
									if (text)
									{
										if (text.text != string.Empty)
										{
											text.text = string.Empty;
										}
										foreach(GameObject containerObj in GamePadButtonContainers)
										{
											if (containerObj && containerObj.GetActive())
											{
												containerObj.SetActive(false);
											}
										}
									}
								}
							}
							// Saved in game state so later menus start with the finger hint off
							// (see Start).
							CYEGameStateController.Get().GameState.WasFirstSmoothControllByFinger = true;
							debugString += "\nEndDrag... ";
							Needle.SetActive(true);
							isSmoothCountApplied = true;
						}
					}
				}
			}

			// Without a smoothed count, the buttons become clickable again. Lifting the pointer
			// while button 0 is held sends its current count.
			if (!isSmoothCountApplied)
			{
				Needle.SetActive(true);

				if (TimeFromLastSmooth <= 0)
				{
					IsSavedPrevPos = false;
				}
				foreach (CYESquadCountButtonController button in listOfButtons)
				{
					if (!button)
					{
						continue;
					}
					Selectable selectable = button.GetComponent<Selectable>();
					if (selectable)
					{
						selectable.interactable = true;
					}
				}

				if (listOfButtons[0] && listOfButtons[0].isDown && !Input.GetMouseButton(0) && !isSomeTouch)
				{
					listOfButtons[0].InputMode.ReleaseSquadMove(listOfButtons[0].SquadCountToSent, Entry);
					listOfButtons[0].DestroyAllSquadCountButtons();
					debugString += "\nReturn6";
					PrintInfo(debugString);
					return;
				}
			}

			if (CurrentPressedButton)
			{
				// A pressed button that has been let go, with no pointer held, sends that button's
				// count.
				if (!CurrentPressedButton.isDown && !Input.GetMouseButton(0) && !isSomeTouch)
				{
					CurrentPressedButton.InputMode.ReleaseSquadMove(CurrentPressedButton.SquadCountToSent, Entry);
					CurrentPressedButton.DestroyAllSquadCountButtons();
					debugString += "\nReturn7";
					PrintInfo(debugString);
					return;
				}
			}

			if (TimeFromLastSmooth < DragTimeToStartSmooth)
			{
				float preVal = 0;
				if (!CurrentPressedButton || CurrentPressedButton == listOfButtons[0])
				{
					// Before smoothing, the needle rests at the upper end angle, negated for the
					// straight Top and Bottom sides. The count display shows button 0's count or
					// the pressed button's count.
					if(SideOfTheRibbon == RibbonSide.Bottom || SideOfTheRibbon == RibbonSide.Top)
					{
						minAngle = -prevMinAngle;
					}
					else
					{
						minAngle = prevMinAngle;
					}

					preVal = listOfButtons[0].SquadCountToSent;
				}
				else
				{
					preVal = CurrentPressedButton.SquadCountToSent;
				}
				Text text = SmoothCountDisplay.GetComponentInChildren<Text>();
				if (text)
				{
					text.text = preVal.ToString();
				}
			}
			else
			{
				// A forced panel hover attaches the count display to the needle. Otherwise, on
				// top-side ribbons, an active display is moved under this object and follows the
				// cursor.
				if(forceIsPanelHover && Needle)
				{
					CountDisplayFollowCursorInsteadNeedle = false;
					if(SmoothCountDisplay.transform.parent != Needle.transform)
					{
						SmoothCountDisplay.transform.parent = Needle.transform; 
					}
				}
				else if(SmoothCountDisplay.GetActive() && !forceIsPanelHover && SideOfTheRibbon != RibbonSide.Bottom && SideOfTheRibbon != RibbonSide.BottomLeft && SideOfTheRibbon != RibbonSide.BottomRight)
				{
					Debug.Log("CountDisplayFollowCursorInsteadNeedle");
					SmoothCountDisplay.transform.SetParent(transform, true);
					CountDisplayFollowCursorInsteadNeedle = true;
					SmoothCountDisplay.transform.rotation = Quaternion.Euler(0,0,180);
				}
			}

			// The needle turns only while the timer is at zero, after smoothing starts, or while a
			// button is held early. During the short ramp-up it keeps its last rotation.
			bool smoothedIsNotStarted = CurrentPressedButton && TimeFromLastSmooth < DragTimeToStartSmooth;
			if (TimeFromLastSmooth <= 0 || TimeFromLastSmooth >= DragTimeToStartSmooth || smoothedIsNotStarted)
			{
				if(smoothedIsNotStarted)
				{
					Text text = listOfButtons[0].GetComponentInChildren<Text>();
					if (text)
					{
						listOfButtons[0].SquadCountToSent = CurrentPressedButton.SquadCountToSent;
						text.text = CurrentPressedButton.SquadCountToSent.ToString();
					}
				}

				// Adds the arc angle back; EulerAngles takes radians.
				Needle.transform.rotation = Quaternion.EulerAngles(0, 0, (minAngle + ArcCenterAngle));
			}

			if (FingerPivot && FingerPivot.GetActive())
			{
				// eulerAngles gives degrees, so the hint is turned to face opposite the needle.
				float fingerAngle = Needle.transform.rotation.eulerAngles.z + 180f;
				FingerPivot.transform.localRotation = Quaternion.Euler(0, 0, fingerAngle);
			}
		}

		debugString += "\nEND";

		PrintInfo(debugString);
	}

	/// <summary>
	/// Panel hover sticks once set: it stays true until UpdateNeedleRotation resets it at the start
	/// of its next hover scan.
	/// </summary>
	public bool GetIsPanelHover(Vector2 position)
	{
		if(IsPanelHover)
		{
			return true;
		}
		if (!FlagCollider)
		{
			return false;
		}
		if (FlagCollider)
		{
			// The flag counts as hit when it is the collider Physics2D finds at the point, or when
			// the point lies inside the flag collider itself.
			if (FlagCollider == Physics2D.OverlapPoint(position)
			    || FlagCollider.OverlapPoint(position))
			{
				IsPanelHover = true;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Keeps the latest debug text only when it differs from the previous one.
	/// </summary>
	void PrintInfo(string info)
	{
		if (info != LastPrintInfo)
		{
			LastPrintInfo = info;
		}
	}
}
