using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The online duel on a relay of this test's own (a free port on this machine): this process is
/// one start program, a child start program the other where a test needs two.
/// </summary>
public class OnlineDuelTests : EngineTest, IDisposable
{
	const int TimeoutSeconds = 60;

	readonly PhotonRelay Relay = new PhotonRelay("localhost:0");
	readonly string OldAddress = Environment.GetEnvironmentVariable(PhotonRelay.AddressSetting);
	readonly StringBuilder OtherOutput = new StringBuilder();
	readonly StringBuilder OtherLog = new StringBuilder();
	Process Other;

	public OnlineDuelTests()
	{
		Environment.SetEnvironmentVariable(PhotonRelay.AddressSetting, "localhost:" + Relay.Port);
	}

	[Fact]
	public void SquadSentOnOneProgramWalksOnTheOther()
	{
		EnterDuel(null);
		SendSquadAndSeeItOnTheOther();
	}

	[Fact]
	public void RematchStartsANewDuelOnBoth()
	{
		CYENetArmyController first = EnterDuel(null);
		// As this side's accept button does; the other side loads the duel on the RPC.
		first.OnAcceptRematch(false, CYEStartContent.DuelBattle);

		EnterDuel(first);
		SendSquadAndSeeItOnTheOther();
	}

	/// <summary>
	/// This side quick matches first and makes the room, so it is the master and plays PLAYER1;
	/// the other program joins. Returns this side's army once its duel (another than the given
	/// one) has started.
	/// </summary>
	CYENetArmyController EnterDuel(CYENetArmyController before)
	{
		if (before == null)
		{
			CYEStart.Start();
			EngineHost.Step();
			CYEConsoleHost host = new CYEConsoleHost();
			host.Execute("click BarbaricDuelButton");
			host.Execute("click QuickMatchButton");
			StartOther();
			Tell("click BarbaricDuelButton");
			Tell("click QuickMatchButton");
		}
		Until(() => SceneManager.GetActiveScene().name == CYEStartContent.DuelBattle && CYENetArmyController.Get() && CYENetArmyController.Get() != before && CYENetArmyController.Get().GetNetControllerPhotonView(), "wait 10");
		return CYENetArmyController.Get();
	}

	/// <summary>
	/// Half of a PLAYER1 squad is sent a tile on: the other program sees the part that went off
	/// on that tile.
	/// </summary>
	void SendSquadAndSeeItOnTheOther()
	{
		CYESquadController squad = CYEWorldController.Get().GetTileAtIndex(0, 0).SquadsList[0];
		Assert.Equal(CYE_PLAYER.PLAYER1, squad.Player);
		squad.StartMovement(new System.Collections.Generic.List<Vector3> { CYEWorldController.Get().GetTileAtIndex(1, 0).transform.position }, 3);

		Until(() => OtherSays("Barbarian, people 3 (3 walking) on Tile_1_0"), "wait 1", "show");
	}

	[Fact]
	public void PlainRandomJoinThatFindsNoRoomWaitsInItsOwnForTheOpponent()
	{
		CYEStart.Start();
		EngineHost.Step();
		CYEMainMenuUI.Get().OnJoinRandomOnlineMultiGame();
		Until(() => PhotonNetwork.room != null);
		StartOther();
		Tell("click BarbaricDuelButton");
		Tell("click QuickMatchButton");

		Until(() => SceneManager.GetActiveScene().name == CYEStartContent.DuelBattle, "wait 10");
	}

	[Fact]
	public void PlainRandomJoinIntoAQuickMatchRoomLoadsADuel()
	{
		CYEStart.Start();
		EngineHost.Step();
		StartOther();
		Tell("click BarbaricDuelButton");
		Tell("click QuickMatchButton");
		Until(() => OtherSays("ContentText: Waiting for an opponent..."), "wait 10", "show");
		CYEMainMenuUI.Get().OnJoinRandomOnlineMultiGame();

		Until(() => SceneManager.GetActiveScene().name == CYEStartContent.DuelBattle && OtherSays("Scene: " + CYEStartContent.DuelBattle), "wait 10", "show");
	}

	[Fact]
	public void OKOnTheOpponentLeftMessageGoesToTheMainMenu()
	{
		EnterDuel(null);
		Tell("click ExitButton");
		Tell("click YesButton");
		CYEConsoleHost host = new CYEConsoleHost();
		Until(() => host.Execute("show").Contains("ContentText: Your opponent has left the game."), "wait 10");

		host.Execute("click CustomButton");
		Until(() => SceneManager.GetActiveScene().name == CYEStart.MainMenuSceneName);
	}

	[Fact]
	public void JoiningAFriendsRoomThatNobodyMadeIsRefused()
	{
		// Friends' rooms are for premium accounts.
		Soomla.Store.SoomlaStore.TestSetBalance(Soomla.Store.CYEStore.PREMIUM_ITEM_ID, 1);
		CYEStart.Start();
		EngineHost.Step();
		CYEConsoleHost host = new CYEConsoleHost();
		host.Execute("click BarbaricDuelButton");
		host.Execute("click CrushAFriendButton");
		host.Execute("click JoinAFriendButton");
		host.Execute("type JoinPrivateGameInputField nobody-made-this");
		host.Execute("click JoinPrivateGameButton");

		Until(() => host.Execute("show").Contains("ContentText: Could not find a game."));
		Assert.Null(PhotonNetwork.room);
	}

	void StartOther()
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "CYE.Start.dll") + "\"")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
		};
		start.Environment[PhotonRelay.AddressSetting] = "localhost:" + Relay.Port;
		start.Environment["CYE_DATA_PATH"] = Path.Combine(DataPath, "other");
		Other = Process.Start(start);
		Other.OutputDataReceived += (sender, e) => { lock (OtherOutput) { OtherOutput.AppendLine(e.Data); } };
		Other.ErrorDataReceived += (sender, e) => { lock (OtherLog) { OtherLog.AppendLine(e.Data); } };
		Other.BeginOutputReadLine();
		Other.BeginErrorReadLine();
	}

	void Tell(string command)
	{
		Other.StandardInput.WriteLine(command);
		Other.StandardInput.Flush();
	}

	bool OtherSays(string text)
	{
		lock (OtherOutput)
		{
			return OtherOutput.ToString().Contains(text);
		}
	}

	/// <summary>
	/// Lets frames pass on both sides (the other side by its commands) until the condition holds.
	/// </summary>
	void Until(Func<bool> condition, params string[] otherCommands)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!condition())
		{
			if (clock.Elapsed.TotalSeconds > TimeoutSeconds || (Other != null && Other.HasExited))
			{
				lock (OtherOutput)
				{
					Assert.Fail("Here: " + SceneManager.GetActiveScene().name + "; the other program printed:\n" + OtherOutput + "\nand logged:\n" + OtherLog);
				}
			}
			EngineHost.RunFrames(10);
			foreach (string command in otherCommands)
			{
				Tell(command);
			}
			Thread.Sleep(20);
		}
	}

	public new void Dispose()
	{
		if (Other != null)
		{
			if (!Other.HasExited)
			{
				Tell("quit");
				if (!Other.WaitForExit(5000))
				{
					Other.Kill(true);
				}
			}
			Other.Dispose();
		}
		Soomla.Store.SoomlaStore.TestSetBalance(Soomla.Store.CYEStore.PREMIUM_ITEM_ID, 0);
		PhotonNetwork.TestReset();
		Relay.Dispose();
		Environment.SetEnvironmentVariable(PhotonRelay.AddressSetting, OldAddress);
		base.Dispose();
	}
}
