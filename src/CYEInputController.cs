/*
 * Forwards per-frame input to one active mode object out of a fixed array indexed by the mode
 * enum. Awake builds the modes, Start picks a starting mode from whichever scene controller
 * exists, and Update and LateUpdate pass through to the current mode. EnterMode calls OnExit on
 * the old mode before OnEnter on the new one, and MAX means no mode is active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CYEInputController : MonoBehaviour
{
	protected CYE_PLAYER Player;

	public EventSystem GlobalEventSystem;

	/// <summary>
	/// Update, EnterMode and GetInputMode cast the enum to an index here, so the slot positions
	/// filled in CreateInputModes decide which object serves each mode.
	/// </summary>
	protected ELVONEXInputMode[] InputModes = new ELVONEXInputMode[(int)CYEINPUTMODE.MAX];
	/// <summary>
	/// Start only picks a default while this is still MAX, so an EnterMode call made before Start
	/// keeps its choice.
	/// </summary>
	protected CYEINPUTMODE CurrentMode = CYEINPUTMODE.MAX;

	public static bool WasEscape = false;
	
	protected void Awake()
	{
		CreateInputModes();

		// AfterInit runs only once every slot has been created.
		foreach( var item in InputModes )
		{
			item.AfterInit();
		}
	}

	void OnEnable()
	{
		if( CYEWorldController.Get() )
		{
			CYEWorldController.Get().AllInputControllers.Add( this );
		}
	}

	void OnDisable()
	{
		if( CYEWorldController.Get() )
		{
			CYEWorldController.Get().AllInputControllers.Remove( this );
		}
	}

	protected void Start()
	{
		GlobalEventSystem = GameObject.Find( "EventSystem" ).GetComponent<EventSystem>();

		if( CurrentMode == CYEINPUTMODE.MAX )
		{
			if( CYEWorldController.Get() )
			{
				EnterMode( CYEINPUTMODE.GAME );
			}
			else if( CYEMainMenuUI.Get() )
			{
				EnterMode( CYEINPUTMODE.MAIN_MENU );
			}
			else
			{
				EnterMode( CYEINPUTMODE.NONE );
			}
		}
	}

	public virtual void Init()
	{

	}

	public virtual void AfterInit()
	{

	}

	protected void Update()
	{
		if( CurrentMode != CYEINPUTMODE.MAX )
		{
			InputModes[(int)CurrentMode].Update();
		}
	}

	protected void LateUpdate()
	{
		if( CurrentMode != CYEINPUTMODE.MAX )
		{
			InputModes[ (int)CurrentMode ].LateUpdate();
		}
		// Cleared after the mode's LateUpdate, so a true value lasts only until the end of this
		// frame.
		WasEscape = false;
	}

	public void Init( CYE_PLAYER player )
	{
		ChangePlayer( player );
	}

	public virtual void ChangePlayer( CYE_PLAYER newPlayer )
	{
		Player = newPlayer;

		foreach( var item in InputModes )
		{
			if( item != null )
			{
				item.UpdatePlayer();
			}
		}
	}

	public void EnterMode( CYEINPUTMODE newMode )
	{
		if( newMode == CurrentMode )
		{
			return;
		}
		// Entering MAX exits the old mode without entering any new one.
		if( CurrentMode != CYEINPUTMODE.MAX )
		{
			InputModes[ (int)CurrentMode ].OnExit();
		}
		CurrentMode = newMode;
		if( CurrentMode != CYEINPUTMODE.MAX )
		{
			InputModes[ (int)CurrentMode ].OnEnter();
		}
		if( CYEGameStateController.ShowOtherLogs )
		{
			Debug.Log( "EnterMode " + newMode );
		}
	}

	public static void EnterModeForAllByPlayer( CYEINPUTMODE mode, CYE_PLAYER for_player )
	{
		// Only controllers on the world controller's own GameObject are reached, not the
		// AllInputControllers list.
		var controllers = CYEWorldController.Get().GetComponents<CYEInputController>();

		if( controllers != null )
		{
			for( int i = 0; i < controllers.Length; i++ )
			{
				// MAX as the player switches every controller; any other value switches only
				// controllers owned by that player.
				if( for_player != CYE_PLAYER.MAX && controllers[ i ].Player != for_player )
				{
					continue;
				}

				controllers[ i ].EnterMode( mode );
			}
		}
	}

	public CYEINPUTMODE GetCurrentMode()
	{
		return CurrentMode;
	}

	public ELVONEXInputMode GetInputMode( CYEINPUTMODE input_mode )
	{
		return InputModes[(int)input_mode];
	}

	protected virtual void CreateInputModes()
	{
		InputModes[ 0 ] = new CYEInputModeGame( CYEINPUTMODE.GAME, this );
		InputModes[ 1 ] = new CYEInputModeSetupPhase( CYEINPUTMODE.SETUPPHASE, this );
		InputModes[ 2 ] = new CYEInputModeItems( CYEINPUTMODE.ITEMS, this );
		InputModes[ 3 ] = new CYEInputModeMainManu( CYEINPUTMODE.MAIN_MENU, this );
		InputModes[ 4 ] = new ELVONEXInputMode( CYEINPUTMODE.NONE, this );
	}

	public CYE_PLAYER OwningPlayer { get { return Player; } }
}
