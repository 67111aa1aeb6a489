/*
 * Shows a hint panel only when the hint settings allow it or ForceToShow is set, and otherwise
 * disables it on Start. Each Update shows or hides Content depending on dialogue, game-panel and
 * end-of-game state. Enabled boxes sit in a static list. HideBox defers hiding to the next Update,
 * which also forwards to the story map's panel click handler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CYEHintBox : MonoBehaviour {
	public bool			ForceToShow = false;

	public GameObject	Content;
	public CYEActivationAnimation ContentActivationAnimation;
	public Button		IGetItButton;

	bool				DoHideBox = false;

	static List<CYEHintBox> HintBoxes = new List<CYEHintBox>();

	void Awake () {
		// We don't want that button to lock the pause menu if forced to be opened
		if ( IGetItButton ) {
			Navigation nav = IGetItButton.navigation;
			nav.mode = Navigation.Mode.None;
			IGetItButton.navigation = nav;
		}
		// Stops the activation animation from updating, so the object can be turned off in Start.
		if ( !ForceToShow && !CanShowHints() ) {
			CYEActivationAnimation script = GetComponent<CYEActivationAnimation>();
			if ( script ) {
				script.SetCanUpdate( false );
			}
		}
	}

	void OnEnable() {
		if ( !HintBoxes.Contains( this ) ) {
			HintBoxes.Add( this );
		}
	}

	void OnDisable() {
		HintBoxes.Remove( this );
	}
	
	void Start () {
		if ( !ForceToShow && !CanShowHints() ) {
			gameObject.SetActive( false );
			return;
		}
	}

	void OnDestroy() {
	}
	
	public void OnPanelClick() {
		if ( CYEStoryMapUI.Get() ) {
			CYEStoryMapUI.Get().OnInStoryMapPanelClick();
		}
	}
	
	public bool IsHintBoxActive() {
		return CYEActivationAnimation.IsObjectActive( gameObject );
	}

	// Prevents from doing unwanted checks/setActive false's
	public void HideBox() {
		DoHideBox = true;
	}

	/// <summary>
	/// With ForceSetShowHintsToDefault set, DefaultShowHints alone decides; otherwise the game
	/// state's ShowHints decides, and with no game state the result is true.
	/// </summary>
	public static bool CanShowHints() {
		if ( CYEMainConfig.Get().GameplaySettings.ForceSetShowHintsToDefault ) {
			if ( !CYEMainConfig.Get().GameplaySettings.DefaultShowHints ) {
				return false;
			}
		} else if ( CYEGameStateController.Get() && !CYEGameStateController.Get().GameState.ShowHints ) {
			return false;
		}
		return true;
	}

	void Update () {
		if ( DoHideBox ) {
			CYEActivationAnimation.SetObjectActive( gameObject, false );
			OnPanelClick();
			DoHideBox = false;
			return;
		}

		// We don't want to deal with anything inside if there's no content
		if ( !Content ) {
			return;
		}

		// After the game is finished the content animation is put in its hide state; otherwise
		// open dialogue or an inactive story-map or in-game panel hides Content until they close.
		if ( ContentActivationAnimation && CYEWorldController.Get() && CYEWorldController.Get().FinishedGame ) {
			ContentActivationAnimation.SetHideState();
		} else if ( ( CYEDialogueUI.Get() && CYEDialogueUI.Get().IsDialoguePanelActive() ) ||
				( ( CYEStoryMapUI.Get() && !CYEStoryMapUI.Get().IsGamePanelActive() ) ||
				( ( CYEIngameUI.Get() && !CYEIngameUI.Get().IsGamePanelActive() ) ||
				( CYEWorldController.Get() && CYEWorldController.Get().FinishedGame ) ) ) ) {
			if ( Content.GetActive() ) {
				Content.SetActive( false );
			}
		} else if ( !Content.GetActive() ) {
			Content.SetActive( true );
		}
	}

	/// <summary>
	/// Returns the most recently enabled box that still exists, or null, pruning destroyed entries.
	/// </summary>
	public static CYEHintBox GetCurrentHintBox() { // Can be safely called from everywhere, null safe
		CYEHintBox hintBox = null;
		if ( HintBoxes.Count > 0 ) {
			for ( int i = HintBoxes.Count - 1; i >= 0; i-- ) {
				if ( HintBoxes[i] == null ) {
					HintBoxes.RemoveAt( i );
				} else if ( !hintBox ) {
					hintBox = HintBoxes[i];
				}
			}
		}
		return hintBox;
	}

	/// <summary>
	/// Returns the live list, so callers see later additions and removals.
	/// </summary>
	public static List<CYEHintBox> GetHintBoxes() {
		return HintBoxes;
	}
}
