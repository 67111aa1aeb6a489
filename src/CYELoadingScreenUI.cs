/*
 * Fades a full-screen background image in over FadingTime seconds of unscaled time, fades a
 * loading text in over the last quarter of that fade, and then loads a queued scene by name or
 * build index, through PhotonNetwork when requested. The FateToScene overloads queue the target
 * and start hiding the main menu's current panel in slow motion. LateUpdate runs the fade and the
 * load while a target is pending, and once nothing is pending it resets the timer and hides the
 * overlay. IsFading reports whether the overlay is still visible or the timer is running.
 */
using UnityEngine;
using UnityEngine.UI;

public class CYELoadingScreenUI : MonoBehaviour
{
	//-Properties------------------------------------------
	private static CYELoadingScreenUI 	m_Instance 		= null;								// Static instance
	
	//-Variables------------------------------------------
	public Image						BackgroundImage		= null;								// Background Image on top of everything
	public GameObject					LoadingTextParent	= null;								// Loading Text Object
	
	//-Private--------------------------------------------
	private Text				LoadingText			= null;								// Loading Text
	
	//--Fading-------------
	public float				FadingTime			= 1.5f;								// Fade In / Fade Out time
	private float				FadeTimer			= 0.0f;								// Timer for animations
	private string				FadeToSceneString 	= string.Empty;						// String being loaded
	private int					FadeToSceneID		= -1;								// ID of the scene being loaded
	private bool				NetworkScene		= false;								// switch to photon?
	
	/// <summary>
	/// Caches the first instance found in the scene; while none exists, each call searches again
	/// and returns null.
	/// </summary>
	public static CYELoadingScreenUI Get() 
	{
		if (m_Instance == null)
		{
			m_Instance = FindObjectOfType(typeof(CYELoadingScreenUI)) as CYELoadingScreenUI;
		}
		
		return m_Instance;		
	}
	
	void Awake()
	{
		FadeToSceneString	= string.Empty;
		FadeToSceneID		= -1;
		FadeTimer 			= 0.0f;			
	}
	
	void LateUpdate()
	{
		// A name and an ID can both be pending: the name loads first, and because FadeTimer is not
		// reset, the ID loads on the next frame with no second fade.
		if (FadeToSceneString != string.Empty || FadeToSceneID >= 0)
		{
			if (FadeTimer <= FadingTime)
			{
				FadeTimer += Time.unscaledDeltaTime;
				
				// With FadingTime 1.5 and FadeTimer 0.75, alpha is 0.5.
				float alpha = Mathf.Clamp(FadeTimer / FadingTime, 0.0f, 1.0f);
				
				// filter panel
				if (BackgroundImage)
				{
					BackgroundImage.gameObject.SetActive(true);
					
					Color panelColour = BackgroundImage.color;
					panelColour.a = alpha;
					
					BackgroundImage.color = panelColour;
				}
			
				// show loading Text
				if (alpha > 0.75f)
				{
					// Maps the last quarter of the fade onto 0–1 for the text, so a panel alpha of
					// 0.875 gives a text alpha of 0.5.
					alpha = Mathf.Clamp((alpha - 0.75f) / 0.25f, 0.0f, 1.0f);
					
					if (LoadingTextParent && !LoadingTextParent.GetActive())
					{
						LoadingTextParent.SetActive(true);
					}
					
					if (!LoadingText)
					{
						Text[] TextFields = LoadingTextParent.GetComponentsInChildren<Text>(true);
						
						for (int currentField = 0; TextFields != null && currentField < TextFields.Length; currentField++)
						{
							Text currentText = TextFields[currentField];
							
							if (currentText)
							{
								// Only the first active Text becomes LoadingText; every other
								// field, including later active ones, is made fully transparent.
								if (currentText.gameObject.GetActive() && !LoadingText)
								{
									LoadingText = currentText;
								}
								else
								{
									Color textColour = currentText.color;
									textColour.a = 0.0f;
									
									currentText.color = textColour;
								}
							}
							
						}
					}
					
					if (LoadingText)
					{
						if (!LoadingText.gameObject.GetActive())
						{
							LoadingText.gameObject.SetActive(true);
						}
						
						Color textColour	= LoadingText.color;
						textColour.a 		= alpha;
						LoadingText.color	= textColour;						
					}
				}				
			}
			else
			{
				// start to load
				if (FadeToSceneString != string.Empty)
				{
					Debug.Log("Loading Scene Name: " + FadeToSceneString);
					
					if (NetworkScene)
					{
						PhotonNetwork.LoadLevel(FadeToSceneString);
					}
					else
					{						
						// If loading by name throws, the exception is logged and the main menu
						// scene from CYEMainConfig is loaded instead.
						try {
							Application.LoadLevel(FadeToSceneString);
						}
						catch(System.Exception ex) {
							Debug.LogError(ex);
							// level somehow doesn't exist, try loading main menu instead
							Application.LoadLevel(CYEMainConfig.Get().MainMenuSceneName);
						}
					}
					
					// Clearing the target sends the next LateUpdate into the idle branch, unless
					// an ID is still pending.
					FadeToSceneString = string.Empty;								
				}
				else if (FadeToSceneID >= 0)
				{
					Debug.Log("Loading Scene ID: " + FadeToSceneID);
					
					if (NetworkScene)
					{
						PhotonNetwork.LoadLevel(FadeToSceneID);
					}
					else
					{
						try {
							Application.LoadLevel(FadeToSceneID);
						}
						catch (System.Exception ex) {
							Debug.LogError(ex);
							// level somehow doesn't exist, try loading main menu instead
							Application.LoadLevel(CYEMainConfig.Get().MainMenuSceneName);
						}
					}
					
					FadeToSceneID = -1;
				}
			}
		}
		else
		{
			// Resetting here makes the next fade start from a transparent panel.
			FadeTimer = 0.0f;

			if (LoadingTextParent && LoadingTextParent.GetActive())
			{
				LoadingTextParent.SetActive(false);
			}
			
			if (BackgroundImage && BackgroundImage.gameObject.GetActive())
			{
                if (CYEMainMenuUI.Get())
                {
                    CYEMainMenuUI.Get().ShowBottomBarButtons();
					// Undoes the 0.25 slow motion set by HideCurrentPanel, but only when a main
					// menu instance exists.
					Time.timeScale = 1.0f;
                }

				BackgroundImage.gameObject.SetActive(false);
			}
		
		}
	}
	
	// public function to check if fading stuff
	public bool IsFading()
	{
		// loading screen is still being shown
		if (LoadingText && LoadingText.isActiveAndEnabled && LoadingTextParent && LoadingTextParent.GetActive())
		{
			return true;
		}
		
		// filter overlay
		if (BackgroundImage && BackgroundImage.isActiveAndEnabled)
		{
			return true;
		}
		
		// The timer only returns to zero on an idle frame, so this stays true from the first fade
		// frame until then.
		return (FadeTimer > 0.0f);
	}
	
	
	// hide current panel and start hiding animation
	// it will load the scene when finished
	private void HideCurrentPanel()
	{
		if (CYEMainMenuUI.Get() && CYEMainMenuUI.Get().CurrentPanel)
		{
			Animator currentAnimator = CYEMainMenuUI.Get().CurrentPanel.GetComponent<Animator>();
			
			if (currentAnimator)
			{
				// Normal mode makes the animator follow Time.timeScale, so the panel hides at
				// quarter speed, while the fade itself uses unscaled time.
				currentAnimator.updateMode	= AnimatorUpdateMode.Normal;
				
				// slow motion for animation
				Time.timeScale				= 0.25f;
			}
			
			// hide current one
			CYEMainMenuUI.Get().HideCurrentPanel();
		}
	}

	// load will automatically be called

	public void FateToScene(string sceneName, bool network = false)
	{
		// The panel is hidden only on the first request; a repeat call while a name is pending
		// just replaces the target.
		if (FadeToSceneString == string.Empty)
		{
            Debug.Log("FateToScene Name: " + sceneName);

			HideCurrentPanel();
		}
		
		if (sceneName != string.Empty)
		{
			// The object must be active for LateUpdate to run; an empty name still hides the panel
			// and closes any message box, but starts no fade.
			gameObject.SetActive(true);
			
			FadeToSceneString = sceneName;
			NetworkScene = network;
		}

		CYEGenericMessageBox currentMessageBox = CYEGenericMessageBox.GetCurrentMessageBox();
		
		if (currentMessageBox)
		{
			currentMessageBox.DestroyBox();
		}
	}
	
	public void FateToScene(int sceneID, bool network = false)
	{
		// Same flow as the name overload, except that it leaves any open message box in place.
		if (FadeToSceneID < 0)
		{
            Debug.Log("FateToScene ID: " + sceneID);
            
            HideCurrentPanel();
		}
		
		if (sceneID >= 0)
		{
			gameObject.SetActive(true);
			
			FadeToSceneID = sceneID;	
			NetworkScene = network;
		}
	}	
}
