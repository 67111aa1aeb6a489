/*
 * Opens the start program's main menu the way the program does and checks it through the console
 * host's "show" text, EngineHost's quit flag and Unity state. Most tests go through StartGame; the
 * settings test quits, resets EngineHost and starts again to see saved values read back, the
 * config test registers a scene of its own, and the icon test builds the icon template by hand
 * before opening the skirmish choice.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The start program: the main menu opens the way the program opens it, settings outlast a quit,
/// Exit asks first, the config and the cursor, the battle choice's icons.
/// </summary>
public class StartTests : EngineTest
{
	// As the program starts: setup, the main menu, one frame; then its command handling.
	static CYEConsoleHost StartGame()
	{
		// Start loads the main menu, and one Step lets its objects exist before the host sends
		// commands.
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
			// "show" lists buttons with a two-space indent and a "(button)" tag.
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
		// Two clicks on NextLanguageButton reach Polski, as the checks after the restart expect.
		host.Execute("click NextLanguageButton");
		// Leaving the settings saves them.
		host.Execute("click BackButton");
		host.Execute("quit");
		Assert.True(EngineHost.QuitRequested);

		EngineHost.Reset();
		// The language is set back to English so that Polski after the restart can only come from
		// saved settings.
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
		// Exit only shows the question; quitting waits for Yes.
		Assert.False(EngineHost.QuitRequested);
		host.Execute("click YesButton");
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void ConfigPlacedInTheSceneTakesItsPrefabFromResources()
	{
		CYEStart.Setup();
		GameObject prefab = (GameObject)Resources.Load(CYEMainConfigAsset.ResourceName);
		// The scene puts the prefab under its resource name before building the menu, as a config
		// placed in a scene would be.
		EngineHost.RegisterScene("MenuWithConfig", () => { Object.Instantiate(prefab).name = CYEMainConfigAsset.ResourceName; CYEMainMenuScene.Build(); });
		SceneManager.LoadScene("MenuWithConfig");
		EngineHost.Step();

		Assert.Same(prefab.GetComponent<CYEMainConfig>(), CYEMainConfig.Get().PrefabMainConfig);
	}

	[Fact]
	public void MainMenuShowsTheAnimatedCursor()
	{
		StartGame().Execute("wait 2");

		// Two frames after the start the cursor shows the first 32-pixel texture.
		Assert.Same(CYEMainConfig.Get().InputSettings.CursorTextures32[0].CursorTexture, Cursor.currentTexture);
	}

	[Fact]
	public void BattleChoiceShowsTheIconOfTheBattlesResourceType()
	{
		CYEConsoleHost host = StartGame();
		CYEMainMenuUI menu = CYEMainMenuUI.Get();
		Transform container = CYEStartUI.Node(menu.MultiChooseBattlePanel.transform, "ResourceIcons").transform;
		// The menu gets a template node and an icon set for Gold and Food, which the skirmish
		// choice draws from.
		menu.MCBP_AvailableResourcesTypeIcon = CYEStartUI.Node(container, "ResourceIcon");
		CYEStartUI.Picture(menu.MCBP_AvailableResourcesTypeIcon.transform, "Icon");
		foreach (string type in new[] { "Gold", "Food" })
		{
			menu.MCBP_ResourceTypeIcons.Add(new CYEMainMenuUI.ResourceTypeIconSet { ResourceType = type, _Sprite = CYEStartUI.Sprite(type) });
		}
		host.Execute("click ConquerButton");
		host.Execute("click SkirmishButton");

		// The newest icon is the container's last child, and it shows the skirmish battle's
		// resource type.
		Image shown = container.GetChild(container.childCount - 1).GetComponentInChildren<Image>();
		Assert.Equal("Food", shown.sprite.name);
	}
}
