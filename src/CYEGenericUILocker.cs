/*
 * Blocks UI input with a panel that saves the focused object on Awake and keeps its enabled
 * instances in a static list. A click, or Escape when CanBeSkiped is set, restores that focus and
 * then hides or destroys the locker. Escape is detected in one LateUpdate and handled in the next,
 * and only after two Update calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CYEGenericUILocker : MonoBehaviour {
	static GameObject				LastSelectedObject = null;
	static List<CYEGenericUILocker> GenericUILockers = new List<CYEGenericUILocker>();

	int								UpdateCount = 0;
	bool							WasEscape = false;

	public bool						DestroyOnClick = false;

	public bool						IsAdsUILocker = false;

	public bool						RevertLastSelectionAfterGone = true;
	public bool						CanBeSkiped = true;

	static CYEGenericUILocker		LastGenericUILocker = null;

	void Awake () {
		// EventSystem.current must exist here, since it is dereferenced without a check.
		LastSelectedObject = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
		LastGenericUILocker = this;

		// With the FPS debug option on, the locker is tinted translucent red so it can be seen.
		if ( CYEMainConfig.Get().DebugSettings.ShowFPS ) {
			Image img = GetComponent<Image>();
			if ( img ) {
				img.color = new Color( 1, 0, 0, 0.25f );
			}
		}
	}

	/// <summary>
	/// OnEnable and OnDisable keep the list to enabled lockers, so a hidden locker is no longer
	/// found by GetCurrentUILocker.
	/// </summary>
	void OnEnable() {
		if ( !GenericUILockers.Contains( this ) ) {
			GenericUILockers.Add( this );
		}
	}

	void OnDisable() {
		GenericUILockers.Remove( this );
	}

	public void DestroyUILocker() {
		Destroy( gameObject );
	}

	public void HideUILocker() {
		gameObject.SetActive( false );
	}

	public void OnClick() {
		// With CanBeSkiped false, clicks and Escape leave the locker in place.
		if ( !CanBeSkiped ) {
			return;
		}
		if ( RevertLastSelectionAfterGone && LastSelectedObject ) {
			UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( LastSelectedObject );
		}
		if ( DestroyOnClick ) {
			DestroyUILocker();
		} else {
			HideUILocker();
		}
	}

	public static void DestroyLastUILocker() {
		if ( LastGenericUILocker ) {
			Destroy( LastGenericUILocker.gameObject );
			LastGenericUILocker = null;
		}
	}

	/// <summary>
	/// Returns the newest active locker, optionally ignoring ad lockers, and prunes destroyed
	/// entries on the way.
	/// </summary>
	public static CYEGenericUILocker GetCurrentUILocker( bool skipAdsUILocker = false ) {
		CYEGenericUILocker lock_ = null;
		if ( GenericUILockers.Count > 0 ) {
			for ( int i = GenericUILockers.Count - 1; i >= 0; i-- ) {
				if ( GenericUILockers[i] == null ) {
					GenericUILockers.RemoveAt( i );
				} else {
					if ( skipAdsUILocker && GenericUILockers[i].IsAdsUILocker ) {
						continue;
					}
					if ( !lock_ && GenericUILockers[i].gameObject.GetActive() ) {
						lock_ = GenericUILockers[i];
					}
				}
			}
		}
		return lock_;
	}

	public bool IsInitialized() {
		return ( UpdateCount >= 2 );
	}

	void Update () {
		++UpdateCount;
	}

	/// <summary>
	/// Escape in one frame triggers OnClick in the next; the early return skips polling Escape in
	/// that frame.
	/// </summary>
	void LateUpdate() {
		if ( IsInitialized() ) {
			if ( WasEscape ) {
				WasEscape = false;
				OnClick();
				return;
			}
			WasEscape = false;

			if ( CanBeSkiped && Input.GetKeyDown( KeyCode.Escape ) ) {
				WasEscape = true;
			}
		}
	}
}
