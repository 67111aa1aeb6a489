using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The resource "CYEMAINCONFIG": CYEMainConfig with its settings, its UI sounds and the prefabs the
/// settings name (message boxes, squad flag, path line drawers, count buttons and panels, AI
/// armies, the almanach...). Art and sound are blank placeholders.
/// </summary>
public static class CYEMainConfigAsset
{
	public const string ResourceName = "CYEMAINCONFIG";

	public static CYEMainConfig Register()
	{
		using (EngineHost.Loading())
		{
			GameObject go = new GameObject(ResourceName);
			CYEMainConfig config = go.AddComponent<CYEMainConfig>();
			config.Version = Application.version;
			config.Revision = 1;
			config.BuildDate = System.DateTime.Now.ToString("yyyy-MM-dd");
			config.BuildAuthor = "the start program";
			config.BuildInfoTextPrefab = Asset(CYEStartUI.Label(null, "BuildInfoText", string.Empty).gameObject).GetComponent<Text>();

			config.InputSettings = InputSettings();
			config.GameplaySettings = GameplaySettings();
			config.CombatSettings = new CYECombatSettings();
			config.DebugSettings = new CYEDebugSettings();
			// The complex effects setting is offered in the settings panel.
			config.DebugSettings.ShowComplexEffectsButton = true;
			config.GraphicsSettings = new CYEGraphicsSettings();
			config.GraphicsSettings.BuildingSkullPrefab = Asset(SpriteObject("BuildingSkull"));
			config.AudioSettings = AudioSettings();

			CYESoundPlayer soundPlayer = go.AddComponent<CYESoundPlayer>();
			foreach (string soundType in new[] { "button_click", "checkbox_positive", "checkbox_negative", "head_stick" })
			{
				CYESoundPlayer.SoundSet set = new CYESoundPlayer.SoundSet();
				set.SoundType = soundType;
				set.Clips = new[] { CYEStartUI.Clip(soundType, 0.2f) };
				soundPlayer.Sounds.Add(set);
			}

			EngineHost.RegisterResource(ResourceName, go);
			return config;
		}
	}

	static GameObject Asset(GameObject go)
	{
		EngineHost.MakeAsset(go);
		return go;
	}

	static GameObject SpriteObject(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent)
		{
			go.transform.SetParent(parent, false);
		}
		go.AddComponent<SpriteRenderer>().sprite = CYEStartUI.Sprite(name);
		return go;
	}

	static CYEInputSettings.ButtonSpriteStateSet ButtonSprites(string colour)
	{
		CYEInputSettings.ButtonSpriteStateSet set = new CYEInputSettings.ButtonSpriteStateSet();
		set.NormalSprite = CYEStartUI.Sprite(colour + "Button");
		set.Set.highlightedSprite = CYEStartUI.Sprite(colour + "ButtonHighlighted");
		set.Set.pressedSprite = CYEStartUI.Sprite(colour + "ButtonPressed");
		set.Set.disabledSprite = CYEStartUI.Sprite(colour + "ButtonDisabled");
		return set;
	}

	static CYEInputSettings InputSettings()
	{
		CYEInputSettings input = new CYEInputSettings();
		input.HoldingCursorTexture32 = new Texture2D(32, 32);
		input.HoldingCursorTexture64 = new Texture2D(64, 64);
		foreach (List<CYEInputSettings.CursorTextures> list in new[] { input.CursorTextures32, input.CursorTextures64 })
		{
			for (int i = 0; i < 2; i++)
			{
				CYEInputSettings.CursorTextures frame = new CYEInputSettings.CursorTextures();
				frame.CursorTexture = new Texture2D(32, 32);
				frame.TimeToNextTexture = 0.1f;
				list.Add(frame);
			}
		}
		input.RedButtonSpriteState = ButtonSprites("Red");
		input.YellowButtonSpriteState = ButtonSprites("Yellow");
		input.GreyButtonSpriteState = ButtonSprites("Grey");

		input.GenericMessageBox = Asset(MessageBox("GenericMessageBox", true));
		input.GenericMessageBoxNoHeader = Asset(MessageBox("GenericMessageBoxNoHeader", false));

		input.LineDrawerPrefab = Asset(LineDrawer("LineDrawer"));
		input.GeneriaLineDrawerPrefab = Asset(LineDrawer("GeneriaLineDrawer"));
		input.StoryMapLineDrawerPrefab = Asset(LineDrawer("StoryMapLineDrawer"));
		input.StoryMapSquadTargetPrefab = Asset(SpriteObject("StoryMapSquadTarget"));

		input.SquadCountButtonPrefab = Asset(CountButton("SquadCountButton", false));
		input.SquadSmoothCountButtonPrefab = Asset(CountButton("SquadSmoothCountButton", true));
		input.SquadSmoothCountPanelPlayer1Prefab = Asset(CountPanel("SquadSmoothCountPanelPlayer1", input.SquadSmoothCountButtonPrefab, CYE_PLAYER.PLAYER1)).GetComponent<CYESquadSmoothCountController>();
		input.SquadSmoothCountPanelPlayer2Prefab = Asset(CountPanel("SquadSmoothCountPanelPlayer2", input.SquadSmoothCountButtonPrefab, CYE_PLAYER.PLAYER2)).GetComponent<CYESquadSmoothCountController>();

		input.AddingPathSound = CYEStartUI.Clip("AddingPath", 0.2f);
		input.DeletePathSound = CYEStartUI.Clip("DeletePath", 0.2f);
		return input;
	}

	static CYEGameplaySettings GameplaySettings()
	{
		CYEGameplaySettings gameplay = new CYEGameplaySettings();
		gameplay.AlmanachPrefab = Asset(new GameObject("Almanach", typeof(CYEMainAlmanachController)));
		gameplay.SquadFlagPrefab = Asset(SquadFlag());
		gameplay.BeerTributeIconPrefab = Asset(SpriteObject("BeerTributeIcon"));
		gameplay.BeerTributeIconPrefab.AddComponent<CYETributeIcon>();
		// Picked up by a click on it (its collider); flies out of its village in an arc.
		gameplay.BeerTributeIconPrefab.AddComponent<CircleCollider2D>().radius = 0.3f;
		gameplay.BeerTributeIconPrefab.AddComponent<CYEParabolicMove>();

		// The skirmish difficulties: the computer army of each is a prefab of its own. A harder
		// one gives its orders more often, sends more of a squad's people and attacks with a
		// smaller advantage.
		string[] levels = { "easy", "normal", "hard" };
		float[] thinkIntervals = { 2.5f, 1.5f, 0.75f };
		float[] sendParts = { 0.5f, 0.75f, 1f };
		float[] attackAdvantages = { 1.6f, 1.35f, 1.15f };
		for (int i = 0; i < levels.Length; i++)
		{
			string level = levels[i];
			CYEGameplaySettings.AIArmyControllerByDifficultSet set = new CYEGameplaySettings.AIArmyControllerByDifficultSet();
			set.DifficultLevelName = level;
			set.LocalizedName = "GUI/difficulty_" + level;
			GameObject ai = new GameObject("AIArmyController_" + level);
			CYEAIArmyController army = ai.AddComponent<CYEAIArmyController>();
			army.Player = CYE_PLAYER.PLAYER2;
			army.ThinkInterval = thinkIntervals[i];
			army.SendPart = sendParts[i];
			army.AttackAdvantage = attackAdvantages[i];
			set.DefaultController = Asset(ai);
			gameplay.AIArmyControllerByDifficultSets.Add(set);
		}
		return gameplay;
	}

	static CYEAudioSettings AudioSettings()
	{
		CYEAudioSettings audio = new CYEAudioSettings();
		audio.BuildingSound = CYEStartUI.Clip("Building");
		audio.BuildingTakingOverSound = CYEStartUI.Clip("BuildingTakingOver");
		audio.BuildingTakeOverFinishSounds = new[] { CYEStartUI.Clip("BuildingTakeOverFinish") };
		audio.BuildingFinishedSounds = new[] { CYEStartUI.Clip("BuildingFinished") };
		audio.TileTakingOverSounds = new[] { CYEStartUI.Clip("TileTakingOver") };
		audio.MovementInSwampSounds = new[] { CYEStartUI.Clip("MovementInSwamp") };
		audio.TileTakeOverFinishSounds = new[] { CYEStartUI.Clip("TileTakeOverFinish") };
		audio.SquadDeathSounds = new[] { CYEStartUI.Clip("SquadDeath") };
		audio.SquadPersonDeathSounds = new[] { CYEStartUI.Clip("SquadPersonDeath") };
		audio.WinSplashSound = CYEStartUI.Clip("WinSplash");
		audio.WinMusic = CYEStartUI.Clip("WinMusic", 30f);
		audio.LoseSplashSound = CYEStartUI.Clip("LoseSplash");
		audio.LoseMusic = CYEStartUI.Clip("LoseMusic", 30f);
		audio.BeerTributeDropSounds = new[] { CYEStartUI.Clip("BeerTributeDrop") };
		audio.BeerTributePickSounds = new[] { CYEStartUI.Clip("BeerTributePick") };
		return audio;
	}

	/// <summary>
	/// A message box covering its parent: a panel with the content text (and a header), and the
	/// custom, yes and no buttons wired to the box.
	/// </summary>
	static GameObject MessageBox(string name, bool withHeader)
	{
		GameObject go = CYEStartUI.Node(null, name, 0, 0, 0, 0);
		RectTransform rt = (RectTransform)go.transform;
		rt.anchorMin = Vector2.zero;
		rt.anchorMax = Vector2.one;
		go.AddComponent<Image>().color = new Color(0, 0, 0, 0.5f);
		CYEGenericMessageBox box = go.AddComponent<CYEGenericMessageBox>();
		box.MainPanel = CYEStartUI.Node(go.transform, "MainPanel", 0, 0, 700, 320);
		box.MainPanel.AddComponent<Image>();
		if (withHeader)
		{
			box.HeaderText = CYEStartUI.Label(box.MainPanel.transform, "HeaderText", string.Empty, 0, 120, 660, 50);
		}
		box.ContentText = CYEStartUI.Label(box.MainPanel.transform, "ContentText", string.Empty, 0, 30, 660, 120);
		Button custom = CYEStartUI.Button(box.MainPanel.transform, "CustomButton", "OK", 0, -110);
		custom.onClick.AddPersistentListener(box.OnCustomClick);
		box.CustomButton = custom;
		Button yes = CYEStartUI.Button(box.MainPanel.transform, "YesButton", "Yes", -170, -110);
		yes.onClick.AddPersistentListener(box.OnYesClick);
		box.YesButton = yes;
		Button no = CYEStartUI.Button(box.MainPanel.transform, "NoButton", "No", 170, -110);
		no.onClick.AddPersistentListener(box.OnNoClick);
		box.NoButton = no;
		return go;
	}

	/// <summary>
	/// A click-blocking locker over its parent (the platform's locker during ads and defocus).
	/// </summary>
	public static GameObject UILocker()
	{
		GameObject go = CYEStartUI.Node(null, "UILocker", 0, 0, 0, 0);
		go.AddComponent<Image>().color = new Color(0, 0, 0, 0);
		CYEGenericUILocker locker = go.AddComponent<CYEGenericUILocker>();
		go.AddComponent<Button>().onClick.AddPersistentListener(locker.OnClick);
		return Asset(go);
	}

	static GameObject LineDrawer(string name)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<CYELineDrawer>();
		return go;
	}

	/// <summary>
	/// The squad flag: "VisualParts" with one flag per army (shown for its player) and the squad's
	/// "Symbol".
	/// </summary>
	static GameObject SquadFlag()
	{
		GameObject go = new GameObject("SquadFlag");
		go.AddComponent<CYEFlagController>();
		GameObject visual = new GameObject("VisualParts");
		visual.transform.SetParent(go.transform, false);
		SpriteObject("FlagBarbarians", visual.transform).AddComponent<ELVONEXEnableForSpecificPlayer>().EnableForPlayer = CYE_PLAYER.PLAYER1;
		SpriteObject("FlagGeneria", visual.transform).AddComponent<ELVONEXEnableForSpecificPlayer>().EnableForPlayer = CYE_PLAYER.PLAYER2;
		SpriteObject("Symbol", visual.transform);
		return go;
	}

	/// <summary>
	/// A count button of the menu at the end of a drag; the smooth panel's buttons also have a
	/// collider for the hover test.
	/// </summary>
	static GameObject CountButton(string name, bool withCollider, Transform parent = null)
	{
		Button button = CYEStartUI.Button(parent, name, "0", 0, 0, 60, 60);
		CYESquadCountButtonController count = button.gameObject.AddComponent<CYESquadCountButtonController>();
		button.onClick.AddPersistentListener(count.OnClick);
		if (withCollider)
		{
			button.gameObject.AddComponent<CircleCollider2D>().radius = 30f;
		}
		return button.gameObject;
	}

	/// <summary>
	/// The panel for choosing the count to send: the full count on the drag's last tile and three
	/// smaller counts on an arc around it (its predefined buttons, which a pad picks with A, Y and
	/// X or the sticks), placed by the ribbon of the side the panel opens to; the needle with the
	/// count display follows the pointer. The pad hints are the player's.
	/// </summary>
	static GameObject CountPanel(string name, GameObject buttonPrefab, CYE_PLAYER player)
	{
		GameObject go = CYEStartUI.Node(null, name, 0, 0, 200, 200);
		CYESquadSmoothCountController panel = go.AddComponent<CYESquadSmoothCountController>();
		panel.SmoothCountButtonPrefab = buttonPrefab;
		panel.ArcRadius = 90f;
		panel.ArcSpreadAngle = 30f;
		// The pad's scrubbed point runs on the arc of the smaller counts.
		panel.FinalCountPosOffset = new Vector3(0, panel.ArcRadius, 0);
		panel.FlagImageObject = CYEStartUI.Picture(go.transform, "Flag", 0, 0, 200, 200).gameObject;
		panel.FlagImageObject.AddComponent<PolygonCollider2D>();
		panel.SliderObject = CYEStartUI.Node(go.transform, "Slider", 0, 0, 200, 20);
		panel.Needle = CYEStartUI.Picture(go.transform, "Needle", 0, 0, 20, 100, false).gameObject;
		panel.SmoothCountDisplay = CYEStartUI.Picture(panel.Needle.transform, "SmoothCountDisplay", 0, 60, 50, 50).gameObject;
		panel.SmoothCountDisplay.AddComponent<CircleCollider2D>().radius = 25f;
		CYEStartUI.Label(panel.SmoothCountDisplay.transform, "Text", "0", 0, 0, 50, 50);
		panel.FingerPivot = CYEStartUI.Picture(go.transform, "FingerPivot", 0, 0).gameObject;

		// Button 0 the full count, 1 to 3 the smaller ones (C, B, A on the ribbons); a pad's A
		// takes button 0, Y button 2 and X button 3, as the hints on them say while a pad is used.
		string[] padButtons = { "A", null, "Y", "X" };
		for (int i = 0; i < padButtons.Length; i++)
		{
			GameObject button = CountButton(buttonPrefab.name, true, go.transform);
			panel.PredefinedListOfButtons.Add(button.GetComponent<CYESquadCountButtonController>());
			if (padButtons[i] != null)
			{
				GameObject hint = CYEStartUI.Node(button.transform, "PadButton", 25, 25, 24, 24);
				hint.AddComponent<Image>().raycastTarget = false;
				CYEStartUI.Label(hint.transform, "Text", padButtons[i], 0, 0, 24, 24);
				hint.AddComponent<CYEGamePadInputUIObject>().OnlyForPlayer = player;
				panel.GamePadButtonContainers.Add(hint);
			}
		}
		panel.TopRibbonImage = Ribbon(go.transform, "TopRibbon", 0f, panel.ArcRadius, panel.ArcSpreadAngle);
		panel.BottomRibbonImage = Ribbon(go.transform, "BottomRibbon", 180f, panel.ArcRadius, -panel.ArcSpreadAngle);
		panel.TopLeftRibbonImage = Ribbon(go.transform, "TopLeftRibbon", 45f, panel.ArcRadius, panel.ArcSpreadAngle);
		panel.TopRightRibbonImage = Ribbon(go.transform, "TopRightRibbon", -45f, panel.ArcRadius, panel.ArcSpreadAngle);
		panel.BottomLeftRibbonImage = Ribbon(go.transform, "BottomLeftRibbon", 135f, panel.ArcRadius, -panel.ArcSpreadAngle);
		panel.BottomRightRibbonImage = Ribbon(go.transform, "BottomRightRibbon", -135f, panel.ArcRadius, -panel.ArcSpreadAngle);
		return go;
	}

	/// <summary>
	/// The ribbon of one side (hidden until the panel opens to it): the places of the needle and
	/// the full count at the panel's centre, and of the smaller counts on the arc turned by the
	/// side's angle (counter-clockwise from up), the biggest (C) first; the bottom ribbons are the
	/// top ones mirrored (a negative spread), as the game's pad scrub and needle read them.
	/// </summary>
	static GameObject Ribbon(Transform panel, string name, float angle, float radius, float spread)
	{
		GameObject ribbon = CYEStartUI.Node(panel, name, 0, 0, 200, 200, false);
		ribbon.AddComponent<Image>().raycastTarget = false;
		CYEStartUI.Node(ribbon.transform, "PlaceNeedle", 0, 0, 10, 10);
		CYEStartUI.Node(ribbon.transform, "PlaceNumberBigMax", 0, 0, 10, 10);
		string[] places = { "PlaceNumberC", "PlaceNumberB", "PlaceNumberA" };
		for (int i = 0; i < places.Length; i++)
		{
			float a = (angle + (i - 1) * spread) * Mathf.Deg2Rad;
			CYEStartUI.Node(ribbon.transform, places[i], -radius * Mathf.Sin(a), radius * Mathf.Cos(a), 10, 10);
		}
		return ribbon;
	}
}
