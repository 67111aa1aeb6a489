/*
 * Shows a gamepad prompt only while a pad drives a relevant player. While shown, it swaps the
 * image to the platform's sprite variant and hides an alternative object. Awake registers the
 * GameObject with the gamepad objects activator and adds a raycast-ignoring component if it is
 * missing. UpdateVisibility runs on enable and every frame. When no pad is found, it deactivates
 * its own GameObject and shows ObjectToDeactivate, which OnDisable also reactivates.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.EventSystems;
using System;

public class CYEGamePadInputUIObject : MonoBehaviour
{
	public CYE_PLAYER OnlyForPlayer = CYE_PLAYER.NONE;
	CYEForGamePadObjectsActivator GamePadObjectsActivator = null;

	public GameObject ObjectToDeactivate;
	
	Image MyImage;
	
	// Use this for initialization
	void Awake()
	{
		GamePadObjectsActivator = CYEForGamePadObjectsActivator.Get();
		MyImage = GetComponent<Image>();

		if(GamePadObjectsActivator && !GamePadObjectsActivator.ObjectsToActivate.Contains(gameObject))
			GamePadObjectsActivator.ObjectsToActivate.Add(gameObject);

		if(!GetComponent<CYEGraphicIgnoreRaycast>())
			gameObject.AddComponent<CYEGraphicIgnoreRaycast>();

		// When a CYENetArmyController exists, the player filter is cleared, so a pad on either
		// player counts.
		if(CYENetArmyController.Get())
			OnlyForPlayer = CYE_PLAYER.NONE;
	}
	
	bool IsPad()
	{
		CYEHumanArmyController controller = null;

		if(CYEWorldController.Get())
		{
			controller = CYEWorldController.Get().GetHumanArmyController(CYEWorldController.Get().GetLeadingPlayer());
			// A PLAYER2-only prompt ignores the leading player's pad, and a PLAYER1-only prompt
			// ignores the opponent's; the main menu checks below ignore the filter.
			if(controller && controller.InputController && controller.InputController.GetType() == typeof(CYEPadController) && OnlyForPlayer != CYE_PLAYER.PLAYER2)
				return true;

			controller = CYEWorldController.Get().GetHumanArmyController(CYEWorldController.Get().GetOpponentPlayer());
			if(controller && controller.InputController && controller.InputController.GetType() == typeof(CYEPadController) && OnlyForPlayer != CYE_PLAYER.PLAYER1)
				return true;
		}

		if(CYEMainMenuUI.Get())
		{
			controller = CYEMainMenuUI.Get().HumanArmyControllerPlayer1;
			if(controller && controller.InputController && controller.InputController.GetType() == typeof(CYEPadController))
				return true;

			controller = CYEMainMenuUI.Get().HumanArmyControllerPlayer2;
			if(controller && controller.InputController && controller.InputController.GetType() == typeof(CYEPadController))
				return true;
		}

		return false;
	}
	
	void OnEnable()
	{
		UpdateVisibility();
		
		return;
	}
	
	public void UpdateVisibility()
	{
		if(IsPad())
		{
			if(MyImage && GamePadObjectsActivator)
			{
				// Sprite swapping needs both an image and the activator. The current sprite is
				// matched against either variant of each setup, and the first match is switched to
				// the Android variant on Android or to the Default variant elsewhere, when that
				// variant is set.
				foreach(var setup in CYEMainConfig.Get().InputSettings.IconForPlatformSetups)
				{
					if(setup != null && setup.Default != null)
					{
						if(setup.Default == MyImage.sprite || setup.Android == MyImage.sprite)
						{
							if(Application.platform == RuntimePlatform.Android) 
							{
								if((MyImage.sprite != setup.Android) && setup.Android)
								{
									MyImage.sprite = setup.Android;
								}
							}
							else
							{
								if((MyImage.sprite != setup.Default) && setup.Default)
								{
									MyImage.sprite = setup.Default;
								}
							}
							
							break;
						}
					}
				}
			}
			
			if(ObjectToDeactivate)
				ObjectToDeactivate.SetActive(false);
		}
		else
		{
			// Once inactive, Update stops, so the prompt is checked again only when something
			// reactivates it, such as the activator.
			gameObject.SetActive(false);

			if(ObjectToDeactivate)
				ObjectToDeactivate.SetActive(true);
		}
	}

	void OnDisable()
	{
		if(ObjectToDeactivate)
			ObjectToDeactivate.SetActive(true);
	}
	
	// Update is called once per frame
	void Update ()
	{
		UpdateVisibility();
	}
}
