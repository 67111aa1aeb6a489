/*
 * These tests check that squads move under each kind of input: mouse, gamepads and touch. Run
 * starts the start program and sends a list of console commands, including pad counts, pad buttons
 * and axes, finger touches and lifts, and keys. At turns a tile into rounded screen coordinates,
 * and CountAt finds the visible count button for a given number. PeopleOn reads how many people a
 * player's squad has on a tile, and InputOf names the input controller the game gave a player.
 * Each test checks the controller type and how many people ended up on each tile.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each input sends a squad the way a player does: a drag from Tile_0_0 to Tile_1_0 (for PLAYER2
/// from Tile_3_0 to Tile_2_0), then a count from the count choice.
/// </summary>
public class InputTests : EngineTest
{
	static CYEConsoleHost Run(params string[] commands)
	{
		CYEStart.Start();
		EngineHost.Step();
		CYEConsoleHost host = new CYEConsoleHost();
		foreach (string command in commands)
		{
			host.Execute(command);
		}
		return host;
	}

	static string At(string tile)
	{
		// The tile's world position is projected to the screen and rounded to whole pixels for the
		// command text.
		Vector3 p = Camera.main.WorldToScreenPoint(GameObject.Find(tile).transform.position);
		return Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.y);
	}

	// Where the count button offering that many is shown.
	static string CountAt(float count)
	{
		foreach (CYESquadCountButtonController button in Object.FindObjectsOfType<CYESquadCountButtonController>())
		{
			// Inactive buttons with the same count are passed over.
			if (button.SquadCountToSent == count && button.gameObject.activeInHierarchy)
			{
				// The button's transform position is used as the screen point as it is, with no
				// camera projection, unlike At.
				return Mathf.RoundToInt(button.transform.position.x) + " " + Mathf.RoundToInt(button.transform.position.y);
			}
		}
		// When no button matches, this text goes into the press command as it is.
		return "no count button";
	}

	// The people of the player's squad on the tile (walking ones too).
	static float PeopleOn(string tile, CYE_PLAYER player)
	{
		foreach (CYESquadController squad in CYEWorldController.Get().GetSquadAt(GameObject.Find(tile).transform.position))
		{
			if (squad.Player == player)
			{
				// Active and inactive HP are added and rounded up, so for example 2.4 + 0.5 gives
				// 3.
				return Mathf.Ceil(squad.PeopleHPSumValue + squad.InactivePeopleHPSumValue);
			}
		}
		// A tile with no squad of that player counts as 0.
		return 0;
	}

	static System.Type InputOf(CYE_PLAYER player)
	{
		return CYEWorldController.Get().GetHumanArmyController(player).InputController.GetType();
	}

	[Fact]
	public void MouseDragAndCountSendTheSquad()
	{
		CYEConsoleHost host = Run("pads 1", "click LocalMultiplayerButton", "dropdown GeneriaControls 1", "click BattleButton", "wait 200",
			"click ReadyButton", "click PrepareSplashButton", "wait 5", "click ReadyButton", "click PrepareSplashButton", "wait 100");
		// The drag passes through 520 214 on its way from Tile_0_0 to Tile_1_0.
		foreach (string command in new[] { "press " + At("Tile_0_0"), "move 520 214", "move " + At("Tile_1_0"), "wait 5", "release " + At("Tile_1_0"), "wait 3" })
		{
			host.Execute(command);
		}
		string three = CountAt(3);
		host.Execute("press " + three);
		host.Execute("release " + three);

		Assert.Equal(typeof(CYEMouseKeyboardInputController), InputOf(CYE_PLAYER.PLAYER1));
		// Three people are sent and three stay, so the tile held 6 before the drag.
		Assert.Equal(3, PeopleOn("Tile_1_0", CYE_PLAYER.PLAYER1));
		Assert.Equal(3, PeopleOn("Tile_0_0", CYE_PLAYER.PLAYER1));
	}

	[Fact]
	public void WithoutTheSmoothCountAMouseDragOfMoreThanTenOffersTheCountButtons()
	{
		CYEConsoleHost host = Run("pads 1", "click LocalMultiplayerButton", "dropdown GeneriaControls 1", "click BattleButton", "wait 200",
			"click ReadyButton", "click PrepareSplashButton", "wait 5", "click ReadyButton", "click PrepareSplashButton", "wait 100");
		// With the smooth count off, the choice is made with count buttons.
		CYEMainConfig.Get().InputSettings.RadialMenuSmoothNumberSetting = false;
		// The building on Tile_1_1 adds 6 people to the first squad on Tile_0_0.
		GameObject.Find("Tile_1_1").GetComponent<CYETileController>().BuildingOnTile.SpawnPeople(GameObject.Find("Tile_0_0").GetComponent<CYETileController>().SquadsList[0], 6);
		host.Execute("wait 100");
		foreach (string command in new[] { "press " + At("Tile_0_0"), "move 520 214", "move " + At("Tile_1_0"), "wait 5", "release " + At("Tile_1_0"), "wait 3" })
		{
			host.Execute(command);
		}
		string ten = CountAt(10);
		host.Execute("press " + ten);
		host.Execute("release " + ten);

		Assert.Equal(10, PeopleOn("Tile_1_0", CYE_PLAYER.PLAYER1));
		// 10 sent and 2 left make 12, the starting 6 plus the 6 spawned.
		Assert.Equal(2, PeopleOn("Tile_0_0", CYE_PLAYER.PLAYER1));
	}

	[Fact]
	public void TwoPadsSendTheirSquadsAtOnce()
	{
		// Pads named "Gamepad": Y is read from LB, X from Y.
		Run("pads 2", "click LocalMultiplayerButton", "click BattleButton", "wait 200", "button P1_LB", "wait 30", "button P2_LB", "wait 30", "button P2_B", "wait 100",
			// The cursors start in the middle (Tile_2_1): pad 1 to Tile_0_0, pad 2 to Tile_3_0.
			"axis P1_LS X Axis -1", "axis P2_LS X Axis 1", "axis P1_LS X Axis 0", "axis P2_LS X Axis 0", "axis P1_LS X Axis -1", "axis P2_LS Y Axis 1",
			"axis P1_LS X Axis 0", "axis P2_LS Y Axis 0", "axis P1_LS Y Axis 1", "axis P1_LS Y Axis 0",
			"button P1_A", "button P2_A", "axis P1_LS X Axis 1", "axis P2_LS X Axis -1", "axis P1_LS X Axis 0", "axis P2_LS X Axis 0", "wait 3",
			"button P1_A", "button P2_A", "wait 3", "button P1_LB", "button P2_Y", "wait 3");

		// The second player is given the pad controller.
		Assert.Equal(typeof(CYEPadController), InputOf(CYE_PLAYER.PLAYER2));
		// The pads send 3 from PLAYER1 and 1 from PLAYER2 in the same run.
		Assert.Equal(3, PeopleOn("Tile_1_0", CYE_PLAYER.PLAYER1));
		Assert.Equal(1, PeopleOn("Tile_2_0", CYE_PLAYER.PLAYER2));
	}

	[Fact]
	public void PadRightStickScrubsTheCountAlongTheArcOneWayAndBack()
	{
		CYEConsoleHost host = Run("pads 2", "click LocalMultiplayerButton", "click BattleButton", "wait 200", "button P1_LB", "wait 30", "button P2_LB", "wait 30", "button P2_B", "wait 100",
			"axis P1_LS X Axis -1", "axis P1_LS X Axis 0", "axis P1_LS X Axis -1", "axis P1_LS X Axis 0", "axis P1_LS Y Axis 1", "axis P1_LS Y Axis 0",
			"button P1_A", "axis P1_LS X Axis 1", "axis P1_LS X Axis 0", "button P1_A", "axis P1_Triggers -1");
		// The smooth count display shows the number currently picked.
		Text shown = CYEWorldController.Get().SquadSmoothCountControllerForPlayer1.SmoothCountDisplay.GetComponentInChildren<Text>();
		Transform cursor = ((CYEPadController)CYEWorldController.Get().GetHumanArmyController(CYE_PLAYER.PLAYER1).InputController).PadCursor.transform;
		// The count starts from 6, the squad's full number of people.
		float last = 6;
		// Over six checks 10 frames apart, the cursor stays on the arc and the count never rises.
		for (int i = 0; i < 6; i++)
		{
			host.Execute("wait 10");
			// Along the arc of the smaller counts below the tile (y 124 to 136), the count only falls.
			Assert.InRange(cursor.position.y, 115f, 140f);
			Assert.True(float.Parse(shown.text) <= last, shown.text + " after " + last);
			last = float.Parse(shown.text);
		}
		// Held to the end of the arc, the count reaches 1.
		Assert.Equal(1, last);
		// Pushing the trigger the other way for 20 frames brings the count back up to between 2
		// and 5.
		host.Execute("axis P1_Triggers 1");
		host.Execute("wait 20");
		host.Execute("axis P1_Triggers 0");
		float back = float.Parse(shown.text);
		Assert.InRange(back, 2, 5);
		host.Execute("button P1_A");
		host.Execute("wait 3");

		// The number shown when A is pressed is the number of people that arrive on the tile.
		Assert.Equal(back, PeopleOn("Tile_1_0", CYE_PLAYER.PLAYER1));
	}

	[Fact]
	public void PadAOnAndroidClicksTheSelectedMenuButtonOnce()
	{
		// Pad 1 takes over on a held Y, walks from Conquer down to Statistics and left to Settings.
		Application.platform = RuntimePlatform.Android;
		Run("pads 1", "buttondown P1_Y", "wait 40", "buttonup P1_Y", "axis P1_LS Y Axis 1", "axis P1_LS Y Axis 0", "axis P1_LS X Axis -1", "axis P1_LS X Axis 0",
			"button P1_A", "wait 2");

		// A single A press leaves the Settings panel open as the current panel.
		Assert.Same(CYEMainMenuUI.Get().SettingsPanel, CYEMainMenuUI.Get().CurrentPanel);
	}

	// A skirmish on a phone, its battle begun.
	static CYEConsoleHost PhoneSkirmish()
	{
		// With a phone platform, touch support and no mouse, the game picks the touch controller
		// for the player.
		Application.platform = RuntimePlatform.IPhonePlayer;
		Input.touchSupported = true;
		Input.mousePresent = false;
		return Run("click ConquerButton", "click SkirmishButton", "click BattleButton", "wait 200",
			"touch 640 50", "lift 640 50", "wait 100", "touch 640 160", "lift 640 160", "wait 30");
	}

	[Fact]
	public void TouchOnAPhoneSendsTheSquadInASkirmish()
	{
		CYEConsoleHost host = PhoneSkirmish();
		foreach (string command in new[] { "touch " + At("Tile_0_0"), "touch 520 214", "touch " + At("Tile_1_0"), "wait 5", "lift " + At("Tile_1_0"), "wait 3" })
		{
			host.Execute(command);
		}
		string three = CountAt(3);
		host.Execute("touch " + three);
		host.Execute("lift " + three);
		host.Execute("wait 3");

		// The touch controller is the one given to PLAYER1.
		Assert.Equal(typeof(ELVONEXTouchInputController), InputOf(CYE_PLAYER.PLAYER1));
		Assert.Equal(3, PeopleOn("Tile_1_0", CYE_PLAYER.PLAYER1));
	}

	[Fact]
	public void BackCancelsTheDragsOfTwoFingers()
	{
		CYEConsoleHost host = PhoneSkirmish();
		// The trailing 0 and 1 are finger indices: two fingers drag along two rows at once before
		// Escape.
		foreach (string command in new[] { "touch 460 214 0", "touch 460 454 1", "touch 520 214 0", "touch 520 454 1", "touch 580 214 0", "touch 580 454 1", "wait 5", "key Escape", "wait 3" })
		{
			host.Execute(command);
		}

		foreach (CYESquadController squad in CYEWorldController.Get().AllSquads)
		{
			// After Escape, no squad is still being controlled.
			Assert.False(squad.IsDuringControll, squad.name);
		}
	}

	[Fact]
	public void PreciseTouchPickGoesOnWhileAnotherFingerLifts()
	{
		CYEConsoleHost host = PhoneSkirmish();
		foreach (string command in new[] { "touch 460 214", "touch 520 214", "touch 580 214", "wait 5", "lift 580 214", "wait 3",
			// A finger over the middle button and off it again: the full count is no longer hovered.
			"touch 580 214", "touch 640 300", "lift 640 300", "wait 3",
			// Finger 1 rests aside; finger 0 holds on the panel and picks along the arc.
			"touch 1000 600 1", "wait 3", "touch 625 136", "touch 615 133", "touch 605 130", "touch 600 128", "touch 595 127", "touch 590 126",
			"lift 1000 600 1", "wait 3" })
		{
			host.Execute(command);
		}
		// While finger 0 is still held, nothing has been sent, even though finger 1 has lifted.
		Assert.Equal(0, PeopleOn("Tile_1_0", CYE_PLAYER.PLAYER1));

		// Lifting finger 0 sends the count it picked along the arc.
		host.Execute("lift 590 126");
		host.Execute("wait 3");
		Assert.InRange(PeopleOn("Tile_1_0", CYE_PLAYER.PLAYER1), 1, 5);
	}
}
