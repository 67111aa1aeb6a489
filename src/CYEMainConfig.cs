using UnityEngine;
using ArabicSupport;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using System.Linq;

/// <summary>
/// Main Config script. Holds values and static function of most in-game Values.
/// </summary>
public class CYEMainConfig : MonoBehaviour {

	/// <summary>
	/// The instance.
	/// </summary>
	private static CYEMainConfig Instance;

	public List<CYEToggleByAccountStatus> ToggleByAccountStatusControllers = new List<CYEToggleByAccountStatus>();

	CYEGenericUILocker UILockerDuringDefocus;	// indicates if we should lock the UI or not

	/// <summary>
	/// Gets the game config script instance.
	/// </summary>
	/// <returns>The config.</returns>
	public static CYEMainConfig Get() {
		// Resolves lazily: first a scene object by name, then a new copy from Resources.
		if (Instance == null) {
			//try to get instance from scene scope
			GameObject g = GameObject.Find("CYEMAINCONFIG");
			//if not already spawned, instantiate a new instance
			if (!g) {
				Prefab = Resources.Load("CYEMAINCONFIG") as GameObject;
				if (Prefab) {
					g = Instantiate(Prefab);
					g.name = "CYEMAINCONFIG";
				}
			}

			if (g) {
				Instance = g.GetComponent<CYEMainConfig>();
				// An object found in the scene takes its prefab from Resources too.
				if (!Prefab) {
					Prefab = Resources.Load("CYEMAINCONFIG") as GameObject;
				}
				Instance.PrefabMainConfig = Prefab.GetComponent<CYEMainConfig>();
			}
		}

		return Instance;
	}

	/// <summary>
	/// Found Prefab
	/// </summary>
	private static GameObject Prefab;

	/// <summary>
	/// This Prefab
	/// </summary>
	public CYEMainConfig PrefabMainConfig;

	/// <summary>
	/// The name of the main menu scene.
	/// </summary>
	public string MainMenuSceneName = "NewMainMenu";

	/// <summary>
	/// The version.
	/// </summary>
	public string Version;

	/// <summary>
	/// The revision.
	/// </summary>
	public int Revision;
	/// <summary>
	/// The build date.
	/// </summary>
	public string BuildDate;

	/// <summary>
	/// The author of the build.
	/// </summary>
	public string BuildAuthor;

	/// <summary>
	/// The prefab text object for displaying information about build
	/// </summary>
	public Text BuildInfoTextPrefab;

	/// <summary>
	/// The input settings.
	/// </summary>
	public CYEInputSettings InputSettings;

	/// <summary>
	/// The gameplay settings.
	/// </summary>
	public CYEGameplaySettings GameplaySettings;

	/// <summary>
	/// The combat settings.
	/// </summary>
	public CYECombatSettings CombatSettings;

	/// <summary>
	/// The debug settings.
	/// </summary>
	public CYEDebugSettings DebugSettings;

	/// <summary>
	/// The graphics settings.
	/// </summary>
	public CYEGraphicsSettings GraphicsSettings;

	/// <summary>
	/// The audio settings.
	/// </summary>
	public CYEAudioSettings AudioSettings;

	/// <summary>
	/// How big is the Path Blinking? Might be extracted to the Gameplay Settings later
	/// </summary>
	[HideInInspector]
	public float PathBlinking;

	/// <summary>
	/// The UI Scale factor
	/// </summary>
	[HideInInspector]
	public float UIScaleFactor = 1.0f;

	/// <summary>
	/// Indicates is there some alternative UI Navigation in case us using gamepad. We will not use direct binding for selection, as it could lead to false selections when gamepads user try to use ui
	/// </summary>
	[HideInInspector]
	public bool WasSomeAlternativeUiNavigation;

	/// <summary>
	/// The cursor show state. Shows Three possible states: 1) Normal, 2)The Text Navigation 3) Simillar To Text Navigation but with 5 sec delay
	/// </summary>
	[HideInInspector]
	public int CursorShowState;

	/// <summary>
	/// Current cursor texture
	/// </summary>
	[HideInInspector]
	public Texture2D CurrentCursorTexture;
	/// <summary>
	/// Current cursor Pivot
	/// </summary>
	[HideInInspector]
	public Vector2 CurrentCursorPivot = Vector2.zero;
	/// <summary>
	/// Destination Cursor Pivot. It's used for smooth transitions while changing textures with different Pivot's
	/// </summary>
	private Vector2 DestCursorPivot = Vector2.zero;

	/// <summary>
	/// The state of the cursor: default or holding
	/// </summary>
	bool IsCursosHolding = false;
	/// <summary>
	/// The cursor holding tick. Cursor stops holding after 2 frames on any action
	/// </summary>
	int CursosHoldingTick = 0;

	/// <summary>
	/// The last state of the screen multiply. It's used for selecting the highres or lowres versions of cursor's textures; 0 until the first frame fills them
	/// </summary>
	float LastScreenMultiply = 0;

	/// <summary>
	/// The cursor textures.
	/// </summary>
	private List<CYEInputSettings.CursorTextures> CursorTextures = new List<CYEInputSettings.CursorTextures>();

	/// <summary>
	/// Time left before the cursor gets hidden.
	/// </summary>
	[HideInInspector]
	public float TimeToHideCursor;

	/// <summary>
	/// Is window focused now.
	/// </summary>
	private static bool IsWindowActive = true;

	/// <summary>
	/// The last position of the mouse.
	/// </summary>
	private Vector3 LastMousePosition;

	/// <summary>
	/// Is WasFirstLateUpdate. - It's used for checking that cursor handling us not occurring on the first update.
	/// </summary>
	bool WasFirstLateUpdate;

	/// <summary>
	/// Main Camera
	/// </summary>
	CYECameraController MainCamera;

	/// <summary>
	/// Was The LMB Mouse Up. It's counting twice for the consistency
	/// </summary>
	bool WasMouseUp;

	/// <summary>
	/// The sound player
	/// </summary>
	CYESoundPlayer MySoundPlayer;

	/// <summary>
	/// Awake instance.
	/// </summary>
	void Awake() {
		if (FindObjectOfType<CYEStoryMapController>()) {
			// Story map forces one person per first squad; elsewhere the value is kept within
			// 1..PeopleCapPerSquad.
			GameplaySettings.DefaultHPFracture = 1; // only 1 person should be in the first squad on story map
		} else {
			GameplaySettings.DefaultHPFracture = Mathf.Clamp(GameplaySettings.DefaultHPFracture, 1, GameplaySettings.PeopleCapPerSquad);
		}

		// Setting up Build Information
		if (Prefab && BuildInfoTextPrefab) {
			string s = "Ver. " + Version;
			s += " (Rev. " + Revision.ToString() + " builded by " + BuildAuthor + " on " + BuildDate + ")";
			BuildInfoTextPrefab.text = s;
		}

		MainCamera = FindObjectOfType<CYECameraController>();

		if (MainCamera) {
			UIScaleFactor = MainCamera.Multiplier;
		}

		MySoundPlayer = GetComponent<CYESoundPlayer>();

		// Instantiate Almanah if we have
		if (GameplaySettings.AlmanachPrefab) {
			Instantiate(GameplaySettings.AlmanachPrefab);
		}
		// We want some verbose debugging about networking
		if (DebugSettings.EnableMultiplayerDebugMode) {
			PhotonNetwork.logLevel = PhotonLogLevel.Full;
		}

		// Set up the Complex effects from the saved state, we don't want to save this type of events to the state directlt
		if (DebugSettings.ShowComplexEffectsButton) {
			// Both effects follow the single saved ComplexEffects flag only when the debug button
			// is enabled.
			GraphicsSettings.RainEnabled = CYEGameStateController.Get().GameState.ComplexEffects;
			GraphicsSettings.ComplexSwampEnabled = CYEGameStateController.Get().GameState.ComplexEffects;
		}
	}

	/// <summary>
	/// Start instance.
	/// </summary>
	void Start() {
		if (CYESoundManager.Get()) {
		}
	}

	/// <summary>
	/// Play sound of type.
	/// </summary>
	/// <param name="sound_type">Sound type.</param>
	public void PlaySound(string sound_type) {
		if (MySoundPlayer) {
			MySoundPlayer.PlaySoundFromList(sound_type);
		}
	}

	/// <summary>
	/// FPS Meter variables
	/// </summary>
	Text FPS_Text;
	int fps_frameCount;
	float fps_dt = 0f;
	float fps_updateRate = 2f;
	float fps;

	/// <summary>
	/// Update instance.
	/// </summary>
	void Update() {
		if (DebugSettings.ShowFPS) {
			if (!FPS_Text) {
				// Try to Find Parent Canvas to FPS Canvas Child
				Transform MainCanvas = null;

				if (CYEIngameUI.Get()) {
					MainCanvas = CYEIngameUI.Get().transform;
				} else
				if (CYEStoryMapUI.Get()) {
					MainCanvas = CYEStoryMapUI.Get().transform;
				} else
				if (CYEMainMenuUI.Get()) {
					MainCanvas = CYEMainMenuUI.Get().transform;
				}

				// If we have a canvas - add FPS Canvas and FPS Text to it
				if (MainCanvas) {
					GameObject FPS_Canvas_GO = new GameObject("FPS_TEXT");
					FPS_Canvas_GO.transform.parent = MainCanvas;
					Canvas FPS_Child_Canvas = FPS_Canvas_GO.AddComponent<Canvas>();
					// overrideSorting is needed for this sorting layer to take effect on a nested
					// canvas.
					FPS_Child_Canvas.sortingLayerName = "Over2"; // So that way our stuff wouldn't be visible during loading screen?
					FPS_Child_Canvas.overrideSorting = true;
					((RectTransform)FPS_Child_Canvas.transform).pivot = Vector2.zero;
					((RectTransform)FPS_Child_Canvas.transform).anchorMin = Vector2.zero;
					((RectTransform)FPS_Child_Canvas.transform).anchorMax = Vector2.zero;

					((RectTransform)FPS_Child_Canvas.transform).anchoredPosition = new Vector2(10, 10);
					FPS_Text = FPS_Canvas_GO.AddComponent<Text>();
					FPS_Canvas_GO.AddComponent<Shadow>();
					FPS_Text.font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
					FPS_Text.fontSize = 16;
					FPS_Text.color = Color.yellow;
					FPS_Text.fontStyle = FontStyle.Bold;
					FPS_Text.alignment = TextAnchor.LowerLeft;
				}
			}

			if (FPS_Text) {
				fps_frameCount++;
				fps_dt += Time.unscaledDeltaTime;
				// Averages over half-second windows at the update rate of 2; subtracting the
				// period instead of zeroing keeps any excess time, e.g. 0.52 s leaves 0.02 s in
				// the next window.
				if (fps_dt > 1.0f / fps_updateRate) {
					fps = fps_frameCount / fps_dt;
					fps_frameCount = 0;
					fps_dt -= 1.0f / fps_updateRate;
				}

				FPS_Text.text = Mathf.Ceil(fps) + " fps";
				// Return to Front our component if it was covered by something
				FPS_Text.transform.SetAsLastSibling();
			}
		} else {
			if (FPS_Text) {
				// Destroying the object lets the lookup above recreate the counter when ShowFPS is
				// turned back on.
				Destroy(FPS_Text.gameObject);
			}
		}

		if (MainCamera) {
			UIScaleFactor = MainCamera.Multiplier;
		}
	}

	/// <summary>
	/// Raises the application focus event. Called on focus state changed
	/// </summary>
	/// <param name="focusStatus">Focus status.</param>
	void OnApplicationFocus(bool focusStatus) {

		IsWindowActive = focusStatus;

		// When we are leaving focus, reset the cursor
		if (!IsWindowActive) {
			// Restores the system cursor so the custom texture is not left set while the window is
			// unfocused.
			Cursor.SetCursor(null, CurrentCursorPivot, CursorMode.Auto);
		}

		// Releasing the locker
		if (IsWindowActive) {
			if (UILockerDuringDefocus && UILockerDuringDefocus.gameObject.GetActive()) {
				UILockerDuringDefocus.gameObject.SetActive(false);
			}
		} else
		if (CYEPlatformController.Get() && CYEPlatformController.Get().UILockerPrefab && CYEPlatformController.Get().UILockerPrefab.GetComponent<CYEGenericUILocker>()) {
			if (UILockerDuringDefocus == null) {
				GameObject newLocker = Instantiate(CYEPlatformController.Get().UILockerPrefab);

				// Set the parent of this button
				if (CYEIngameUI.Get()) {
					newLocker.transform.SetParent(CYEIngameUI.Get().transform, false);
				} else
				if (CYEStoryMapUI.Get()) {
					newLocker.transform.SetParent(CYEStoryMapUI.Get().transform, false);
				} else
				if (CYEMainMenuUI.Get()) {
					newLocker.transform.SetParent(CYEMainMenuUI.Get().transform, false);
				}

				// Expand the locker to whole screen
				newLocker.transform.GetComponent<RectTransform>().sizeDelta = Vector3.one;
				newLocker.transform.GetComponent<RectTransform>().anchorMin = Vector2.zero;
				newLocker.transform.GetComponent<RectTransform>().anchorMax = Vector2.one;
				newLocker.transform.GetComponent<RectTransform>().localPosition = Vector3.zero;

				// Set locker at second layer
				newLocker.transform.SetAsLastSibling();

				UILockerDuringDefocus = newLocker.GetComponent<CYEGenericUILocker>();
			}

			if (UILockerDuringDefocus) {
				// Marks this locker as the focus locker rather than one for ads.
				UILockerDuringDefocus.IsAdsUILocker = false;

				if (!UILockerDuringDefocus.gameObject.GetActive()) {
					UILockerDuringDefocus.gameObject.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// Late Update step - Used for cursor handling
	/// </summary>
	void LateUpdate() {
		// Incrementing Path Blinking
		PathBlinking += Time.deltaTime;
		// Keeps PathBlinking cycling in the range 0..1 seconds.
		if (PathBlinking > 1f) {
			PathBlinking -= 1;
		}

		// Incrementing Cursor Holding
		CursosHoldingTick += 1;

		// NotifyCursorHolding resets the tick to 0, so the holding look lasts only while it keeps
		// being called; the tick climbs each frame and after more than 2 frames without a call the
		// cursor returns to the normal set.
		if (CursosHoldingTick > 2) {
			IsCursosHolding = false;
		}

		if (Input.mousePresent && IsWindowActive) {
			// Hide the cursor if not moving
			CYEHumanArmyController controller = null;
			CYEPadController padController = null;
			bool showCursorInAnyCase = true; // should show cursor in any case, only in local mulitplayer we should not show

			// If I have a world controller(Ingame-level only), try to fetch the active human player.
			// For each human player find the player with gamepad - if we found the gamepad disable showing of cursor only on local multiplayer
			// With Photon or Single Player/Story show the cursor like before
			if (CYEWorldController.Get()) {
				if (CYEGameStateController.LocalMultiplayerState == CYEGameStateController.LocalMultiplayerStates.VersusHuman) {
					showCursorInAnyCase = false;
					// On local multiplayer show the cursor only if some of players have gamepad
					controller = CYEWorldController.Get().GetHumanArmyController(CYEWorldController.Get().GetOpponentPlayer());
					// In local versus mode a pad controller is taken only if both the opponent and
					// the leading player use pads; otherwise padController stays null and the
					// cursor is never auto-hidden.
					if (controller && controller.InputController && controller.InputController.GetType() == typeof(CYEPadController)) {
						controller = CYEWorldController.Get().GetHumanArmyController(CYEWorldController.Get().GetLeadingPlayer());
						if (controller && controller.InputController && controller.InputController.GetType() == typeof(CYEPadController)) {
							padController = (CYEPadController)controller.InputController; // it's PadController, so we could cast it and get internal stuff
						}
					}
				} else {
					// it we have a network/story, show the cursor like before
					controller = CYEWorldController.Get().GetHumanArmyController(CYEWorldController.Get().GetLeadingPlayer());
					if (controller && controller.InputController && controller.InputController.GetType() == typeof(CYEPadController)) {
						padController = (CYEPadController)controller.InputController; // it's PadController, so we could cast it and get internal stuff
					}
				}
			} else
			// There are no world controller, but we are still in the main menu, so we should find the main menu controller and work with it.
			if (CYEMainMenuUI.Get()) {
				controller = CYEMainMenuUI.Get().GetHumanArmyController(CYE_PLAYER.PLAYER1);
				if (controller && controller.InputController && controller.InputController.GetType() == typeof(CYEPadController)) {
					padController = (CYEPadController)controller.InputController; // it's PadController, so we could cast it and get internal stuff
				} else {
					// It wasn't player 1, it's player 2
					controller = CYEMainMenuUI.Get().GetHumanArmyController(CYE_PLAYER.PLAYER2);
					if (controller && controller.InputController && controller.InputController.GetType() == typeof(CYEPadController)) {
						padController = (CYEPadController)controller.InputController; // it's PadController, so we could cast it and get internal stuff
					}
				}
			}


			// Hiding applies only when a gamepad controller was found and the mouse has not moved
			// since the previous frame; any movement or having no pad resets the timer below.
			if (padController && Input.mousePosition == LastMousePosition) { // Position wasn't changed - we want to hide the cursor
				TimeToHideCursor -= Time.unscaledDeltaTime;

				if (WasSomeAlternativeUiNavigation) {
					// With alternative navigation the timer drains three times as fast, so the 2
					// second grace becomes about 0.67 s.
					TimeToHideCursor -= Time.unscaledDeltaTime * 2; // Decrement ui hide even more if we have alternative navigation system
				}

				if (TimeToHideCursor < 0) {
					Cursor.visible = false;
				}
			} else {
				// Let's not hide UI in next 2 seconds
				TimeToHideCursor = 2;

				// Don't show cursor during loading screen
				if (CYELoadingScreenUI.Get() && CYELoadingScreenUI.Get().IsFading()) {
					// Both pivots are reset together so no lerp from an old pivot runs once the
					// fade ends.
					CurrentCursorPivot = DestCursorPivot = Vector2.zero;
					Cursor.visible = false;
				} else
				if (InputSettings.ToggleGraphicCursor)
				{
					// Activate graphic cursor
					if (!Cursor.visible) {
						Cursor.visible = true;
					}

					// There could be MultiplyScreen issues for retina display
					float MultiplyScreen = 1;

					if (MainCamera) {
						MultiplyScreen = MainCamera.Multiplier;
					}

					// State 3 always uses the low resolution set regardless of the camera
					// multiplier.
					if (CursorShowState == 3) {
						MultiplyScreen = 1;
					}

					// If multiply was changed it means that screen size was changed, so we want to use the correct set of textures
					if (LastScreenMultiply != MultiplyScreen) {
						LastScreenMultiply = MultiplyScreen;
						CursorTextures.Clear();
						if (MainCamera && MultiplyScreen >= 2) {
							CursorTextures.AddRange(InputSettings.CursorTextures64);
						} else {
							CursorTextures.AddRange(InputSettings.CursorTextures32);
						}
					}

					// Incrementing cursor animation/timeline if mouse LMB seems to be downq
					if (Input.GetMouseButton(0)) {
						InputSettings.CurrentCursorAnimationTime += Time.unscaledDeltaTime;
					}

					// Incrementing cursor animation/timeline while releasing the mouse (double increment)
					if (Input.GetMouseButtonUp(0) && WasMouseUp) {
						InputSettings.CurrentCursorAnimationTime += Time.unscaledDeltaTime;
					}

					Texture2D customCursor = null;

					// If we have a holding mouse button - set up holding texture
					if (IsCursosHolding) {
						if (MainCamera && MultiplyScreen >= 2) {
							customCursor = InputSettings.HoldingCursorTexture64;
						} else {
							customCursor = InputSettings.HoldingCursorTexture32;
						}
					}

					if (customCursor) {
						// The pivot scales with the screen multiplier so the hotspot stays on the
						// same texel in the 32 and 64 sized textures, e.g. a multiplier of 2 gives
						// (12, 24).
						DestCursorPivot = new Vector2(6f * LastScreenMultiply, 12 * LastScreenMultiply);
						// Lerping by deltaTime*20 moves the hotspot gradually when switching
						// between textures with different pivots instead of jumping.
						CurrentCursorPivot = Vector2.Lerp(CurrentCursorPivot, DestCursorPivot, Time.unscaledDeltaTime * 20);

						CurrentCursorTexture = customCursor;

						// A show state of 4 or more keeps the system cursor while the texture and
						// pivot are still tracked.
						if (CursorShowState < 4)
						{
							// A multiplier other than 1 forces a software cursor; the hardware
							// cursor is used only at multiplier 1.
							Cursor.SetCursor(customCursor, CurrentCursorPivot, LastScreenMultiply==1?CursorMode.Auto:CursorMode.ForceSoftware);
						}
						else
						{
							Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
						}
					} else
					if (CursorTextures.Count>1) {
						Texture2D setCursor = null;

						float timeLine = 0;

						if (InputSettings.CurrentCursorAnimationTime > 0) {
							// Incrementing cursor animation/timeline if mouse LMB seems to be up
							if (!Input.GetMouseButton(0)) {
								InputSettings.CurrentCursorAnimationTime += Time.unscaledDeltaTime;
							}
							// For Each Cursor state in CursorTextures
							foreach (var cursorTexture in CursorTextures) {
								//Just a helpers for avoiding hanging when timeline has no ending, when there are no more Clicks but Timeline already hit the end, and we want that animation will hold the last state before the mouse up indtead of going back
								bool WasLastCursor = (cursorTexture == CursorTextures[CursorTextures.Count-1]);
								// With only one texture in the list this index would be -1; the
								// Count>1 guard above is what keeps it valid, so the last two
								// entries are always distinct slots.
								bool WasLastLastCursor = (cursorTexture == CursorTextures[CursorTextures.Count-2]);

								bool WasLMB = Input.GetMouseButton(0);
								// While the button is held, the last two entries always match, so
								// the loop never runs past the end and the cursor rests on a late
								// frame instead of snapping back.
								bool FinishLine = WasLastCursor && WasLMB;
								bool HoldLastState = WasLastLastCursor && WasLMB;

								// Increment Timeline
								timeLine += cursorTexture.TimeToNextTexture;
								// If our timeline time still less than current time - set up cursor to this state
								if (InputSettings.CurrentCursorAnimationTime < timeLine || HoldLastState || FinishLine) {
									setCursor = cursorTexture.CursorTexture;

									// If mouse button still downq and current animation time reached timeline, but isn't mouse up yet - lead to stop all timelines and render cursor on last state
									if (Input.GetMouseButton(0) && InputSettings.CurrentCursorAnimationTime > timeLine) {
										// Clamping the time to the reached cut point freezes the
										// animation on this frame while the button stays down.
										InputSettings.CurrentCursorAnimationTime = timeLine;
									}
									// break because we need only one, first matched cursor state
									break;
								}
							}
						}

						// If after timeline check we still no have a cursor(means that animation time less or equals zero), or timeline seems to be over but mouse isn't down, so we should back to the first state.
						if (InputSettings.CurrentCursorAnimationTime <= 0 || !Input.GetMouseButton(0) && InputSettings.CurrentCursorAnimationTime > timeLine) {
							InputSettings.CurrentCursorAnimationTime = 0;
							WasMouseUp = false;
							setCursor = CursorTextures[0].CursorTexture;
						}

						// Set after the reset check so the flag seen above belongs to the previous
						// release.
						if (Input.GetMouseButtonUp(0)) {
							WasMouseUp = true;
						}

						DestCursorPivot = new Vector2(7f * LastScreenMultiply, 2f * LastScreenMultiply);
						CurrentCursorPivot = Vector2.Lerp(CurrentCursorPivot, DestCursorPivot, Time.unscaledDeltaTime * 20);

						// Set up and update cursor
						CurrentCursorTexture = setCursor;
						if (CursorShowState < 4)
						{
							Cursor.SetCursor(setCursor, CurrentCursorPivot, LastScreenMultiply==1?CursorMode.Auto:CursorMode.ForceSoftware);
						}
						else
						{
							Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
						}
					} else {
						// Show cursor - no graphic cursor defined
						if (!Cursor.visible) {
							Cursor.visible = true;
						}
				
						CurrentCursorPivot = DestCursorPivot = Vector2.zero;
						CurrentCursorTexture = null;
						Cursor.SetCursor(null, CurrentCursorPivot, CursorMode.Auto);
					}
				} else { // Don't hide the cursor until user has it
					if (!Cursor.visible) {
						Cursor.visible = true;
					}
						
					CurrentCursorPivot = DestCursorPivot = Vector2.zero;
					CurrentCursorTexture = null;
					Cursor.SetCursor(null, CurrentCursorPivot, CursorMode.Auto);
				}

				// Hide gamepad cursor, should shown only when we are connecting it
				if (showCursorInAnyCase && padController && Cursor.visible && CYEGameStateController.LocalMultiplayerState != CYEGameStateController.LocalMultiplayerStates.VersusHuman && (padController.PadCursor) && padController.PadCursor.GetActive()) {
					padController.PadCursor.SetActive(false);
				}
			}

			// Stored after the checks so the next frame compares against this frame's position.
			LastMousePosition = Input.mousePosition;
		}

		if (!WasFirstLateUpdate) {
			WasFirstLateUpdate = true;
		}
	}


	/// <summary>
	/// Sorts UI children order.
	/// </summary>
	/// <param name="myUIObject">My UI Object - probably all UI prefabs on the level</param>
	/// <param name="prefabUIObject">Prefab UI Object - probably some special UI prefab</param>
	public void SortUIChildren(GameObject myUIObject, GameObject prefabUIObject) {
		if (! myUIObject) {
			return;
		}

		// Move our UI prefab object to first object(i.e., back to layer)
		myUIObject.transform.SetAsFirstSibling();

		// If we passed a prefab UI Object - let's loop through all children and find objects which were direct childs of this object in prefab, and move it on our UI on front
		if (prefabUIObject) {
			Transform[] prefabChildren = prefabUIObject.GetComponentsInChildren<Transform>(true);
			Transform[] myChildren = myUIObject.GetComponentsInChildren<Transform>(true);

			for (int i = 0; i < prefabChildren.Length; i++) {
				Transform prefabChild = prefabChildren[i];

				// Only direct children of the prefab root are matched, by name, and the first
				// same-named direct child of the live object is moved; moving them in prefab order
				// rebuilds the prefab's front-to-back order.
				if (prefabChild.parent == prefabUIObject.transform) {
					for (int j = 0; j < myChildren.Length; j++) {
						Transform myChild = myChildren[j];

						if (myChild.parent == myUIObject.transform && myChild.name == prefabChild.name) {
							myChild.SetAsLastSibling();
							break;
						}
					}
				}
			}
		}
	}


	public void UpdateSelectionRectangle(GameObject selectionRectangle, GameObject currentSelection)
	{
		if (!DebugSettings.ShowUISelectionRectangle) {
			return;
		}

		if (!selectionRectangle) {
			return;
		}

		if (!currentSelection) {
			return;
		}

		bool WasJustShown = false;

		// A rectangle that was just shown snaps to the target instead of lerping from a stale
		// place.
		if (!selectionRectangle.GetActive()) {
			WasJustShown = true;
			selectionRectangle.SetActive(true);
		}

		Vector2 CurrentSelectionSize = currentSelection.transform.GetComponent<RectTransform>().sizeDelta;
		Vector2 CurrentPivot = currentSelection.transform.GetComponent<RectTransform>().pivot;
		Vector2 CurrentRectCenter = currentSelection.transform.GetComponent<RectTransform>().rect.center;

		// Rect center is in local units, so it is scaled by UIScaleFactor before being added to
		// the world position.
		Vector3 finalSelectionPosition = currentSelection.transform.position + new Vector3(CurrentRectCenter.x * UIScaleFactor, CurrentRectCenter.y * UIScaleFactor, 0);

		if (WasJustShown) {
			selectionRectangle.transform.position = finalSelectionPosition;
			selectionRectangle.transform.GetComponent<RectTransform>().sizeDelta = CurrentSelectionSize;
		} else {
			selectionRectangle.transform.position = Vector3.Lerp(selectionRectangle.transform.position, finalSelectionPosition, Time.unscaledDeltaTime * 20);
			selectionRectangle.transform.GetComponent<RectTransform>().sizeDelta = Vector2.Lerp(selectionRectangle.transform.GetComponent<RectTransform>().sizeDelta, CurrentSelectionSize, Time.unscaledDeltaTime * 20);
		}
	}

	public void NotifyCursorHolding() {
		IsCursosHolding = true;
		CursosHoldingTick = 0;
	}
}
