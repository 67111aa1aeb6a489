/*
 * Builds modal message boxes from a configured prefab, parents each under whichever UI root
 * exists, and wires up to three buttons to caller callbacks. Show is the entry point: it may
 * replace the previous box if that one was opened with identical settings, optionally hides
 * sibling panels and pauses time, and then registers the box in a static list used to find the
 * topmost active box. Button handlers, Escape handling in LateUpdate, DestroyBox and OnDestroy all
 * lead to UpdateBeforeDestroy, which re-enables hidden panels and restores the earlier UI
 * selection. OnDisable destroys the object once the hide animation has disabled it. Clicks and
 * Escape are ignored until two LateUpdate calls have run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CYEGenericMessageBox : MonoBehaviour {
	public GameObject				MainPanel;
	public Text						HeaderText;
	public Text						ContentText;
	public Selectable				CustomButton;
	public Selectable				YesButton;
	public Selectable				NoButton;

	public enum ButtonsConfigEnum {
		CUSTOM_YES_NO = 0,
		CUSTOM,
		YES_NO,
	};

	public delegate void MyCustomButtonDelegate();
	public delegate void MyYesButtonDelegate();
	public delegate void MyNoButtonDelegate();

	private MyCustomButtonDelegate	CustomButtonDelegate;
	private MyYesButtonDelegate		YesButtonDelegate;
	private MyNoButtonDelegate		NoButtonDelegate;

	/// <summary>
	/// Panels that Show switched off for this box; LateUpdate keeps them off and
	/// UpdateBeforeDestroy switches them back on.
	/// </summary>
	List<GameObject>				ListOfUIObjectsToToggle = new List<GameObject>();
	/// <summary>
	/// Stays at -1 unless this box paused the game; DestroyBox restores the time scale only when
	/// this is above zero.
	/// </summary>
	float							prevTimeScale = -1.0f;
	bool							AutoDestroy = true;

	Transform						prevParent = null;
	GameObject						MyPrefab = null;
	ButtonsConfigEnum				ButtonsConfig = ButtonsConfigEnum.CUSTOM;

	/// <summary>
	/// Set by DestroyBox so that OnDisable can tell a closing box from one merely disabled, and
	/// destroy only the former.
	/// </summary>
	bool							DoDestroy = false;
	/// <summary>
	/// Keeps OnDestroy from repeating the cleanup that DestroyBox already ran.
	/// </summary>
	bool							WasUpdateBeforeDestroy = false;
	/// <summary>
	/// Counted in LateUpdate after the input check: the checks at counts 0 and 1 fail, so Escape is
	/// first honoured on the third LateUpdate.
	/// </summary>
	int								UpdateCount = 0;
	bool							WasEscape = false;

	bool							RevertLastSelectionAfterGone = true;
	/// <summary>
	/// Static, so a second box's Awake overwrites the selection saved by the first one.
	/// </summary>
	static GameObject				LastSelectedObject = null;

	/// <summary>
	/// Boxes in creation order, newest last; entries leave in UpdateBeforeDestroy, and destroyed
	/// ones are pruned by GetCurrentMessageBox.
	/// </summary>
	static List<CYEGenericMessageBox> GenericMessageBoxes = new List<CYEGenericMessageBox>();
	static CYEGenericMessageBox		LastGenericMessageBox = null;

	//================================================================================

	public static CYEGenericMessageBox Show( string header, string content, ButtonsConfigEnum buttons_config = ButtonsConfigEnum.CUSTOM_YES_NO,
				string custom_button_text = "",
				MyCustomButtonDelegate custom_button_callback = null, MyYesButtonDelegate yes_button_callback = null, MyNoButtonDelegate no_button_callback = null,
				bool pause_game = false, bool toggleUI = false, bool autoDestroy = true ) {
		// With no prefab configured no box is made, so callers must handle a null result.
		if ( !CYEMainConfig.Get().InputSettings.GenericMessageBox ) {
			return null;
		}
		GameObject prefab = CYEMainConfig.Get().InputSettings.GenericMessageBox;

		// A null or empty header switches to the no-header prefab; if that prefab is unset, the
		// check below returns null.
		if ( ( header == null ) || ( header.Length <= 0 ) ) {
			prefab = CYEMainConfig.Get().InputSettings.GenericMessageBoxNoHeader;
		}

		if ( CYEGameStateController.ShowOtherLogs ) {
			Debug.Log( "CYEGenericMessageBox.Show()" );
		}

		if ( !prefab ) {
			Debug.LogError( "CYEGenericMessageBox - No Prefab !" );
			return null;
		}

		// An identical request (same buttons, callbacks and prefab) replaces the previous
		// auto-destroy box instead of stacking a copy; delegates compare equal when they share
		// target and method.
		if ( LastGenericMessageBox && LastGenericMessageBox.AutoDestroy &&
				( LastGenericMessageBox.ButtonsConfig == buttons_config ) &&
				( LastGenericMessageBox.CustomButtonDelegate == custom_button_callback ) &&
				( LastGenericMessageBox.YesButtonDelegate == yes_button_callback ) &&
				( LastGenericMessageBox.NoButtonDelegate == no_button_callback ) &&
				( LastGenericMessageBox.MyPrefab == prefab ) ) {
			DestroyLastBox();
		}

		GameObject newBox = Object.Instantiate( prefab );
		if ( !newBox ) {
			return null;
		}

		// Root priority is main menu, then in-game, then story map; only the in-game root keeps
		// local layout. With no root, the box stays at scene level and toggleUI does nothing.
		Transform activeUIRoot = null;
		if ( CYEMainMenuUI.Get() ) {
			activeUIRoot = CYEMainMenuUI.Get().transform;
			newBox.transform.SetParent( CYEMainMenuUI.Get().transform );
		} else if ( CYEIngameUI.Get() ) {
			activeUIRoot = CYEIngameUI.Get().transform;
			newBox.transform.SetParent( CYEIngameUI.Get().transform, false );
		} else if ( CYEStoryMapUI.Get() ) {
			activeUIRoot = CYEStoryMapUI.Get().transform;
			newBox.transform.SetParent( CYEStoryMapUI.Get().transform );
		}
		// The box goes on top, then any loading screen is moved after it so it still covers the
		// box.
		newBox.transform.SetAsLastSibling();
		if ( CYELoadingScreenUI.Get() ) {
			CYELoadingScreenUI.Get().transform.SetAsLastSibling();
		}

		// Zero offsets make the box's rect match its anchors, and the scale is reset after
		// reparenting.
		newBox.GetComponent<RectTransform>().offsetMin = Vector2.zero;
		newBox.GetComponent<RectTransform>().offsetMax = Vector2.zero;
		newBox.transform.localScale = Vector3.one;

		CYEGenericMessageBox newBoxScript = newBox.GetComponent<CYEGenericMessageBox>();

		// Hides each active direct child of the root except the named persistent panels and other
		// message boxes, recording it for later restore.
		if ( toggleUI && activeUIRoot ) {
			foreach ( Transform child in activeUIRoot ) {
				if ( ( child != activeUIRoot ) && ( child != newBox.transform ) && ( child.transform.parent == activeUIRoot ) && child.gameObject.GetActive() ) {
					if ( child.name == "Background" ) {
						continue;
					} else if ( child.name == "TopPanel" ) {
						continue;
					} else if ( child.name == "Info" ) {
						continue;
					} else if ( child.name == "VM" ) {
						continue;
					} else if ( child.name == "LowerPanel" ) {
						continue;
					} else if ( child.name == "LoadingScreenUI" ) {
						continue;
					} else if ( child.GetComponent<CYEGenericMessageBox>() ) {
						continue;
					} else {
						newBoxScript.ListOfUIObjectsToToggle.Add( child.gameObject );
						child.gameObject.SetActive( false );
					}
				}
			}
		}

		// If the game is already paused, 0 is saved, and DestroyBox then leaves the time scale
		// alone.
		if ( pause_game ) {
			newBoxScript.prevTimeScale = Time.timeScale;
			Time.timeScale = 0.0f;
		}

		newBoxScript.MyPrefab = prefab;
		newBoxScript.AutoDestroy = autoDestroy;
		if ( newBoxScript.HeaderText ) {
			newBoxScript.HeaderText.text = header;
		}
		newBoxScript.ContentText.text = content;

		newBoxScript.ButtonsConfig = buttons_config;

		// The localization component is turned off so it does not replace the caller's label.
		Text customButtonText = newBoxScript.CustomButton.GetComponentInChildren<Text>();
		if ( customButtonText ) {
			I2.Loc.Localize customButtonLocalize = customButtonText.GetComponent<I2.Loc.Localize>();
			if ( customButtonLocalize ) {
				customButtonLocalize.enabled = false;
			}
			customButtonText.text = custom_button_text;
		}

		// Focus goes to the custom button in CUSTOM mode and to Yes otherwise; the custom button
		// keeps its own active state only in these three cases.
		switch ( newBoxScript.ButtonsConfig ) {
			case ButtonsConfigEnum.CUSTOM:
				newBoxScript.CustomButton.gameObject.SetActive( true );
				newBoxScript.CustomButton.Select();
				newBoxScript.YesButton.gameObject.SetActive( false );
				newBoxScript.NoButton.gameObject.SetActive( false );
				break;

			case ButtonsConfigEnum.YES_NO:
				newBoxScript.CustomButton.gameObject.SetActive( false );
				newBoxScript.YesButton.gameObject.SetActive( true );
				newBoxScript.YesButton.Select();
				newBoxScript.NoButton.gameObject.SetActive( true );
				break;

			case ButtonsConfigEnum.CUSTOM_YES_NO:
				newBoxScript.CustomButton.gameObject.SetActive( true );
				newBoxScript.YesButton.gameObject.SetActive( true );
				newBoxScript.YesButton.Select();
				newBoxScript.NoButton.gameObject.SetActive( true );
				break;
		}

		newBoxScript.CustomButtonDelegate = custom_button_callback;
		newBoxScript.YesButtonDelegate = yes_button_callback;
		newBoxScript.NoButtonDelegate = no_button_callback;

		// Remembered for DestroyLastBox and for the replacement check in later Show calls.
		LastGenericMessageBox = newBoxScript;
		GenericMessageBoxes.Add( newBoxScript );

		if ( !newBox.GetActive() ) {
			newBox.SetActive( true );
		}

		return newBoxScript;
	}

	/// <summary>
	/// Runs inside Instantiate, before Show selects a button, so it captures what was focused
	/// before the box appeared.
	/// </summary>
	void Awake () {
		if ( UnityEngine.EventSystems.EventSystem.current ) {
			LastSelectedObject = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
		}
	}

	/// <summary>
	/// Scans the whole list from newest to oldest, pruning destroyed entries; the newest active box
	/// is returned, or null.
	/// </summary>
	public static CYEGenericMessageBox GetCurrentMessageBox() {
		CYEGenericMessageBox messagebox = null;
		if ( GenericMessageBoxes.Count > 0 ) {
			for ( int i = GenericMessageBoxes.Count - 1; i >= 0; i-- ) {
				if ( GenericMessageBoxes[i] == null ) {
					GenericMessageBoxes.RemoveAt( i );
				} else if ( !messagebox && GenericMessageBoxes[i].gameObject.GetActive() ) {
					messagebox = GenericMessageBoxes[i];
				}
			}
		}
		return messagebox;
	}

	/// <summary>
	/// The box closes before the callback runs, so a callback that calls Show is not treated as a
	/// replacement of this box.
	/// </summary>
	public void OnCustomClick() {
		if ( !IsInitialized() ) {
			return;
		}
		if ( AutoDestroy ) {
			DestroyBox();
		}
		if ( CustomButtonDelegate != null ) {
			CustomButtonDelegate();
		}
	}

	public void OnYesClick() {
		if ( !IsInitialized() ) {
			return;
		}
		if ( AutoDestroy ) {
			DestroyBox();
		}
		if ( YesButtonDelegate != null ) {
			YesButtonDelegate();
		}
	}

	public void OnNoClick() {
		if ( !IsInitialized() ) {
			return;
		}
		if ( AutoDestroy ) {
			DestroyBox();
		}
		if ( NoButtonDelegate != null ) {
			NoButtonDelegate();
		}
	}

	public void DestroyBox() {
		Debug.Log( "DestroyBox" + name );

		// Undoes the pause only while time is still stopped and this box paused a running game;
		// with in-game UI present, the game panel must be active or a net army controller must
		// exist.
		if ( ( Time.timeScale <= 0.0f ) && ( prevTimeScale > 0.0f ) ) {
			if ( !CYEIngameUI.Get() || CYEIngameUI.Get().IsGamePanelActive() || CYENetArmyController.Get() ) {
				Time.timeScale = prevTimeScale;
			}
		}

		UpdateBeforeDestroy();

		if ( LastGenericMessageBox == this ) {
			LastGenericMessageBox = null;
		}

		// Must be set before the hide animation, which may disable the object and trigger
		// OnDisable.
		DoDestroy = true;
		CYEActivationAnimation.SetObjectActive( gameObject, false );
	}

	public bool IsActive() {
		if ( !gameObject ) {
			return false;
		}
		return CYEActivationAnimation.IsObjectActive( gameObject );
	}

	void OnDisable() {
		if ( DoDestroy ) {
			// The object is destroyed only when a world controller or main menu exists; otherwise
			// it stays disabled.
			if ( CYEWorldController.Get() || CYEMainMenuUI.Get() ) {
				Destroy( gameObject );
			}
		}
	}

	/// <summary>
	/// Covers destruction that bypassed DestroyBox, such as the parent being destroyed.
	/// </summary>
	void OnDestroy() {
		if ( !WasUpdateBeforeDestroy ) {
			UpdateBeforeDestroy();
		}
	}

	void UpdateBeforeDestroy() {
		GenericMessageBoxes.Remove( this );
		foreach ( GameObject go in ListOfUIObjectsToToggle ) {
			if ( go && !go.GetActive() ) {
				go.SetActive( true );
			}
		}
		// Keeping this to a minimum to prevent unpredictable behaviors
		if ( RevertLastSelectionAfterGone && LastSelectedObject && LastSelectedObject.activeInHierarchy && UnityEngine.EventSystems.EventSystem.current ) {
			UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( LastSelectedObject );
		}
		WasUpdateBeforeDestroy = true;
	}

	public static void DestroyLastBox() {
		if ( LastGenericMessageBox ) {
			LastGenericMessageBox.DestroyBox();
			LastGenericMessageBox = null;
		}
	}

	/// <summary>
	/// Escape is recorded in one frame and acted on in the next; it picks Yes, then No, then Custom
	/// (CUSTOM mode only), skipping inactive or non-interactable buttons. Only the current topmost
	/// box listens.
	/// </summary>
	void LateUpdate() {
		if ( IsInitialized() ) {
			if ( WasEscape ) {
				if ( YesButton.gameObject.GetActive() && YesButton.interactable ) {
					OnYesClick();
				} else if ( NoButton.gameObject.GetActive() && NoButton.interactable ) {
					OnNoClick();
				} else if ( ( ButtonsConfig == ButtonsConfigEnum.CUSTOM ) && CustomButton.gameObject.GetActive() && CustomButton.interactable ) {
					OnCustomClick();
				}
			}
			WasEscape = false;

			if ( ( GetCurrentMessageBox() == this ) ) {
				if ( ( Input.GetKeyDown( KeyCode.Escape ) || CYEPadController.IsBackButton() ) ) {
					WasEscape = true;
				}
			}
		}
		// Hidden panels are forced off every frame, since other code may switch them back on while
		// the box is open; once they were restored, the box's hide animation leaves them on.
		foreach ( GameObject go in ListOfUIObjectsToToggle ) {
			if ( go && go.GetActive() && !WasUpdateBeforeDestroy ) {
				go.SetActive( false );
			}
		}
		++UpdateCount;
	}

	/// <summary>
	/// The fade uses the panel Image and ignores time scale, so it still runs while the game is
	/// paused.
	/// </summary>
	public void SetBoxAlpha( float alpha, float duration = 0.5f ) {
		if ( MainPanel ) {

			Image i = MainPanel.GetComponent<Image>();
			if ( i ) {
				i.CrossFadeAlpha( alpha, duration, true );
			}
		}
	}

	/// <summary>
	/// Reads the Image colour's alpha; without a panel or Image it returns 1.
	/// </summary>
	public float GetBoxAlpha() {
		if ( MainPanel ) {
			Image i = MainPanel.GetComponent<Image>();
			if ( i ) {
				return i.color.a;
			}
		}
		return 1.0f;
	}

	/// <summary>
	/// Fades the button graphic and every child Text over 0.2 seconds, unaffected by time scale.
	/// </summary>
	void SetButtonAlpha( Selectable button, float alpha ) {
		if ( button && button.image ) {
			button.image.CrossFadeAlpha( alpha, 0.2f, true );
			Text[] texts = button.GetComponentsInChildren<Text>();
			foreach ( Text text in texts ) {
				if ( text ) {
					text.CrossFadeAlpha( alpha, 0.2f, true );
				}
			}
		}
	}

	/// <summary>
	/// Disabled buttons drop to half alpha; LateUpdate's Escape handling also skips them.
	/// </summary>
	void SetButtonInteractable( Selectable button, bool value ) {
		if ( button ) {
			button.interactable = value;
			SetButtonAlpha( button, value ? 1.0f : 0.5f );
		}
	}

	public void SetInteractableForCustomButton( bool value ) {
		SetButtonInteractable( CustomButton, value );
	}

	public void SetInteractableForYesButton( bool value ) {
		SetButtonInteractable( YesButton, value );
	}

	public void SetInteractableForNoButton( bool value ) {
		SetButtonInteractable( NoButton, value );
	}

	public bool IsInitialized() {
		return ( UpdateCount >= 2 );
	}

}
