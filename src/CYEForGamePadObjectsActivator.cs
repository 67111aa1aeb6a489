/*
 * Shows the listed objects while a human army uses a pad input controller and hides them
 * otherwise. Each Update checks the world's leading and opponent human controllers, and then the
 * main menu's two player controllers, for an input controller whose exact type is
 * CYEPadController. The objects are toggled only when that result flips or a forced update is
 * pending, and destroyed entries are removed as they are met. Other components reach this one
 * through Get, which caches the instance set in Awake or finds it on the in-game, story map or
 * main menu UI object.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CYEForGamePadObjectsActivator : MonoBehaviour
{
	public Object UpdateIconForPlatformSetupsFromObject;
	
	public List<GameObject> ObjectsToActivate = new List<GameObject>();

	bool IsActive = false;

	public static bool CanFindInstance = true;

	/// <summary>
	/// Starts true so the first Update applies the current state whatever IsActive holds.
	/// </summary>
	bool ForceUpdate = true;
	
	private static CYEForGamePadObjectsActivator m_Instance = null;
	/// <summary>
	/// Searches the UI roots in the order in-game, story map, main menu, and caches the component
	/// from the first root found; it returns null when none has it.
	/// </summary>
	public static CYEForGamePadObjectsActivator Get() 
	{
		if(CanFindInstance && m_Instance == null)
		{
			GameObject _go = null;

			if(CYEIngameUI.Get())
				_go = CYEIngameUI.Get().gameObject;
			else if(CYEStoryMapUI.Get())
				_go = CYEStoryMapUI.Get().gameObject;
			else if(CYEMainMenuUI.Get())
				_go = CYEMainMenuUI.Get().gameObject;
		
			if(_go)
				m_Instance = _go.GetComponent<CYEForGamePadObjectsActivator>();
		}
		
		return m_Instance;
	}
	
	/// <summary>
	/// Clears the cache so the next Get searches again.
	/// </summary>
	public static void ResetInstance() 
	{
		m_Instance = null;
		CanFindInstance = true;
	}
	
	void OnDestroy()
	{
		CanFindInstance = true;
	}

	void OnApplicationQuit()
	{
		CanFindInstance = true;
	}

	void Awake()
	{
		m_Instance = this;
		CanFindInstance = true;
	}

	void Update ()
	{
		bool PadFound = false;
		CYEHumanArmyController controller = null;
		if(CYEWorldController.Get())
		{
			controller = CYEWorldController.Get().GetHumanArmyController(CYEWorldController.Get().GetLeadingPlayer());
			// The exact type comparison means subclasses of CYEPadController are not counted as
			// pads.
			if(controller && controller.InputController && controller.InputController.GetType() == typeof(CYEPadController))
				PadFound = true;
			else
			{
				controller = CYEWorldController.Get().GetHumanArmyController(CYEWorldController.Get().GetOpponentPlayer());
				if(controller && controller.InputController && controller.InputController.GetType() == typeof(CYEPadController))
					PadFound = true;
			}
		}

		if(!PadFound && CYEMainMenuUI.Get())
		{
			controller = CYEMainMenuUI.Get().HumanArmyControllerPlayer1;
			if(controller && controller.InputController && controller.InputController.GetType() == typeof(CYEPadController))
				PadFound = true;
			else
			{
				controller = CYEMainMenuUI.Get().HumanArmyControllerPlayer2;
				if(controller && controller.InputController && controller.InputController.GetType() == typeof(CYEPadController))
					PadFound = true;
			}
		}
	
		if(PadFound)
		{
			if(IsActive == false || ForceUpdate)
			{
				// Iterating backwards keeps RemoveAt from skipping the entry after a removed one.
				for(int i=ObjectsToActivate.Count - 1;i >= 0;i--)
				{
					var _go = ObjectsToActivate[i];
					if(!_go)
						ObjectsToActivate.RemoveAt(i);
					else
					{
						if(_go && _go.GetActive() == false)
							_go.SetActive(true);
					}
				}
				
				IsActive = true;
			}
		}
		else
		{
			if(IsActive == true || ForceUpdate)
			{
				for(int i=ObjectsToActivate.Count - 1;i >= 0;i--)
				{
					var _go = ObjectsToActivate[i];
					if(!_go)
						ObjectsToActivate.RemoveAt(i);
					else
					{
						if(_go && _go.GetActive() == true)
							_go.SetActive(false);
					}
				}
				
				IsActive = false;
			}
		}
		
		ForceUpdate = false;
	}
	
	/// <summary>
	/// Makes the next Update reapply visibility to every listed object, including ones added since
	/// the last change.
	/// </summary>
	public void DoForceUpdate()
	{
		ForceUpdate = true;
	}
	
	public void UpdateIconForPlatformSetups()
	{
	}
}
