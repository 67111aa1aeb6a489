/*
 * Runs platform setup once for the persistent controller object and gates interstitial ads. Awake
 * keeps the screen awake, signs in to Game Center on Mac App Store builds and picks a fullscreen
 * resolution on Windows, and Start initializes the Soomla store. ShowAd plays an ad only when
 * CanShowAd allows it, then pauses time. LateUpdate watches the ad state each frame and shows or
 * hides a full-screen UI locker while an ad plays.
 */
using UnityEngine;
using UnityEngine.UI;

public class CYEPlatformController : MonoBehaviour
{
	[HideInInspector]
	public static int LastSceneWhereAdsWasDisplayed = -1;
	
	public bool MacAppStore;
	[HideInInspector]
	public bool SteamEnabled;
	public bool SoomlaEnabled;
	public bool AdsEnabled;
	
	public static CYEGenericUILocker UILockerDuringAds;
	public GameObject UILockerPrefab;
    
    Soomla.Store.CYEStore.CYESoomlaEventHandler StoreEventHandler = null;
    
    private bool WasDestroy = false;
    
    private static CYEPlatformController m_Instance = null;
    private void Awake()
    {
	    CYEGameStateController.Get().UpdateDefaultLanguage();
	    
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
        this.SteamEnabled = false;
		DontDestroyOnLoad(gameObject);
        if (MacAppStore)
        {
		    UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
			Social.localUser.Authenticate((bool success) =>
			                              {
				if (success) {
					Debug.Log ("Authentication successful");
					string userInfo = "Username: " + Social.localUser.userName + 
						"\nUser ID: " + Social.localUser.id + 
							"\nIsUnderage: " + Social.localUser.underage;
					Debug.Log (userInfo);
					// The Game Center name is used only when no player name is set yet, so an
					// existing name is kept.
					if(CYEGameStateController.Get().GameState.PlayerName == string.Empty)
					{
						CYEGameStateController.Get().SetPlayerName(Social.localUser.userName);
					}

				}
				else
					Debug.Log ("Authentication failed");
			});
        }
        
        if (Application.platform == RuntimePlatform.WindowsPlayer) {
            if(Screen.fullScreen)
            {
                Resolution[] res = Screen.resolutions;
                if(res != null && res.Length > 0)
                {
                    // Uses the last entry of Screen.resolutions, which Unity orders lowest to
                    // highest, so the largest mode is chosen.
                    Screen.SetResolution(res[res.Length - 1].width,
                                         res[res.Length - 1].height,
                                         true);
                }
            }
        }
    }

    private void Start() {
        // Store setup runs only when Soomla is not yet initialized, so a second controller does
        // not initialize it again.
        if(SoomlaEnabled && (Soomla.Store.SoomlaStore.Initialized == false))
        {
            StoreEventHandler = new Soomla.Store.CYEStore.CYESoomlaEventHandler();
            Soomla.Store.SoomlaStore.Initialize(new CYESoomlaStoreAssets());
        }
    }
    
    private void LateUpdate()
	{
		if(IsAdShowing())
		{
			if(UILockerPrefab && UILockerPrefab.GetComponent<CYEGenericUILocker>())
			{
				if(UILockerDuringAds == null)
				{
					// The locker is created only once and reused. It is parented under the first
					// UI root found, checking in-game, then story map, then main menu.
					GameObject locker = Instantiate(UILockerPrefab) as GameObject;
					if(CYEIngameUI.Get())
					{
						locker.transform.SetParent(CYEIngameUI.Get().transform, false);
					}
					else if(CYEStoryMapUI.Get())
					{
						locker.transform.SetParent(CYEStoryMapUI.Get().transform, false);
					}
					else if(CYEMainMenuUI.Get())
					{
						locker.transform.SetParent(CYEMainMenuUI.Get().transform, false);
					}

					locker.GetComponent<RectTransform>().sizeDelta = Vector3.one;
					// Anchors from 0 to 1 stretch the locker over its parent, and last sibling
					// draws it above the other UI.
					locker.GetComponent<RectTransform>().anchorMin = Vector2.zero;
					locker.GetComponent<RectTransform>().anchorMax = Vector2.one;
					locker.GetComponent<RectTransform>().localPosition = Vector3.zero;
					locker.transform.SetAsLastSibling();
					
					UILockerDuringAds =  locker.GetComponent<CYEGenericUILocker>();
				}
				
				if(UILockerDuringAds && !UILockerDuringAds.gameObject.GetActive())
				{
					UILockerDuringAds.gameObject.SetActive(true);
				}
			}
		}
		else if(UILockerDuringAds && UILockerDuringAds.gameObject.GetActive())
		{
			UILockerDuringAds.gameObject.SetActive(false);
		}
	}

    private void OnDestroy()
    {
        Debug.Log("CYEPlatformController - OnDestroy");
        WasDestroy = true;
    }
    
    private void OnApplicationQuit()
    {
        Debug.Log("CYEPlatformController - OnApplicationQuit");
        WasDestroy = true;
    }
	
	public static bool CanShowAd()
	{
		// Reads m_Instance directly, which is assigned only by Get, so this returns false until
		// Get has been called.
		if(m_Instance && m_Instance.AdsEnabled
		   && CYEGameStateController.Get() && CYEGameStateController.Get().IsFreeAccount()
		   && UnityEngine.Advertisements.Advertisement.IsReady()
		   && !CYEGameStateController.CheckIsAndroidTV())
		{
			if(LastSceneWhereAdsWasDisplayed == -1 || LastSceneWhereAdsWasDisplayed != Application.loadedLevel)
			{
				// A missing setup-phase or world controller does not block the ad. A present world
				// controller must have been awake at least 2 seconds.
				if(!CYEMainSetupPhaseController.Get() || CYEMainSetupPhaseController.Get().IsGameStarted)
				{
					if(!CYEWorldController.Get() || CYEWorldController.Get().TimeSinceAwake >= 2.0f)
					{
						return true;
					}
				}
			}
		}	
		return false;
	}
	
	public static void ShowAd()
	{
		if(CanShowAd())
		{
			UnityEngine.Advertisements.Advertisement.Show();
	        LastSceneWhereAdsWasDisplayed = Application.loadedLevel;
			// Time is stopped by setting timeScale to 0 right after the ad is started.
			Time.timeScale = 0.0f;
		}
	}
	
	public static bool IsAdShowing()
	{
		return UnityEngine.Advertisements.Advertisement.isShowing;
	}
    
    public static CYEPlatformController Get() {
        if (m_Instance == null) {
            m_Instance = (CYEPlatformController)FindObjectOfType(typeof(CYEPlatformController));
        }
        return m_Instance;
    }
    
    public bool IsInitialized() {
        // Becomes false once OnDestroy or OnApplicationQuit has run.
        return !WasDestroy;
    }
}
