using I2.Loc;
using UnityEngine;
using Xunit;

/// <summary>
/// The start program: the main menu opens the way the program opens it, settings outlast a quit,
/// and Exit asks first.
/// </summary>
public class StartTests : EngineTest
{
	// As the program starts: setup, the main menu, one frame; then its command handling.
	static CYEConsoleHost StartGame()
	{
		CYEStart.Start();
		EngineHost.Step();
		return new CYEConsoleHost();
	}

	[Fact]
	public void MainMenuOpensWithItsButtons()
	{
		string screen = StartGame().Execute("show");

		Assert.Contains("Scene: " + CYEStart.MainMenuSceneName, screen);
		foreach (string button in new[] { "ConquerButton", "BarbaricDuelButton", "LocalMultiplayerButton", "SettingsButton", "ExitButton" })
		{
			Assert.Contains("  " + button + " (button)", screen);
		}
	}

	[Fact]
	public void VolumeAndLanguageAreKeptAfterQuitAndStart()
	{
		CYEConsoleHost host = StartGame();
		host.Execute("click SettingsButton");
		host.Execute("slider SFXSlider 4");
		host.Execute("click NextLanguageButton");
		host.Execute("click NextLanguageButton");
		// Leaving the settings saves them.
		host.Execute("click BackButton");
		host.Execute("quit");
		Assert.True(EngineHost.QuitRequested);

		EngineHost.Reset();
		LocalizationManager.CurrentLanguage = "English";
		host = StartGame();
		host.Execute("click SettingsButton");
		string screen = host.Execute("show");

		Assert.Contains("SFXSlider (slider) = 4 ", screen);
		Assert.Contains("LanguageText: Language: Polski", screen);
		Assert.Equal("Polski", LocalizationManager.CurrentLanguage);
	}

	[Fact]
	public void ExitAsksAndQuitsOnYes()
	{
		CYEConsoleHost host = StartGame();
		host.Execute("click ExitButton");

		Assert.Contains("ContentText: Do you really want to leave?", host.Execute("show"));
		Assert.False(EngineHost.QuitRequested);
		host.Execute("click YesButton");
		Assert.True(EngineHost.QuitRequested);
	}
}
