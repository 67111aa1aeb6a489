/*
 * Turns one typed line into input for the game and prints back what a user would see. Execute
 * clears the shared Out buffer, splits off the command word and hands it to Run, which sets keys,
 * buttons, axes, pointer or touch state through Input, or drives UI controls directly through
 * EventSystem events and their values, then steps frames with EngineHost.Step. Every helper (Find,
 * Click, SetValue, Show) writes its messages into Out, so whatever Out holds when Execute returns
 * is that command's whole reply. Bad arguments surface as FormatException with a usage text, which
 * Execute prints instead of letting it escape. Show and ShowWorld walk the scene's hierarchy and
 * the board's objects to describe texts, controls, pad cursors, tiles, squads, items and stock.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part of input and display: one command line in, the frames it takes run, the text a
/// user would read out. Input goes to the engine stand-in's Input and EventSystem.
/// </summary>
public class CYEConsoleHost
{
	public const string Help =
		"Commands (one a line):\n" +
		"  click NAME         click the active object NAME (a button, toggle, field...)\n" +
		"  key KEY            press and release a key (Escape, Return, UpArrow...)\n" +
		"  keydown KEY        hold a key down;  keyup KEY  let it go\n" +
		"  button NAME        press and release an input button (Submit, Cancel, P1_A...)\n" +
		"  buttondown NAME    hold an input button down;  buttonup NAME  let it go\n" +
		"  axis NAME VALUE    set an input axis (Horizontal, Vertical, P1_LS X Axis...)\n" +
		"  pads N [MODEL]     connect N gamepads, named \"Gamepad 1\"... or MODEL 1... (0 unplugs them)\n" +
		"  move X Y           move the mouse to a screen point\n" +
		"  press X Y          press the left mouse button at a screen point;  release X Y  let it go\n" +
		"  touch X Y [F]      put finger F (0) on the screen at a point, or move it there\n" +
		"  lift X Y [F]       lift finger F (0) there\n" +
		"  slider NAME VALUE  set a slider\n" +
		"  dropdown NAME N    choose option N (or the option's text) of a dropdown\n" +
		"  toggle NAME        switch a toggle\n" +
		"  type NAME TEXT     type TEXT into an input field\n" +
		"  wait N             let N frames pass\n" +
		"  show               what a user would see now\n" +
		"  quit               close the game\n" +
		"Every command lets a frame pass (1/60 s).\n";

	/// <summary>
	/// Reply buffer shared by every helper below; Execute clears it first, so a reply never carries
	/// text from an earlier command.
	/// </summary>
	StringBuilder Out = new StringBuilder();

	/// <summary>
	/// Runs one command and the frames it takes; returns what it printed.
	/// </summary>
	public string Execute(string line)
	{
		Out.Clear();
		// At most two parts: the command word and everything after it, kept whole so names with
		// spaces survive, e.g. "axis P1_LS X Axis 0.5" gives "axis" and "P1_LS X Axis 0.5". A
		// blank line gives no parts and an empty reply.
		string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return string.Empty;
		}
		string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
		try
		{
			// Only the command word is lowered; rest keeps its case because object, key-free
			// button and axis names are matched as written.
			Run(words[0].ToLowerInvariant(), rest);
		}
		catch (FormatException e)
		{
			// Only FormatException is caught: the parse helpers throw it with a usage or error
			// text, which becomes the reply. Any other exception reaches the caller.
			Out.AppendLine(e.Message);
		}
		return Out.ToString();
	}

	void Run(string command, string rest)
	{
		switch (command)
		{
			case "help":
				Out.Append(Help);
				return;
			case "show":
				Show();
				return;
			case "wait":
				Frames(Int(rest));
				return;
			case "quit":
				// As when the window is closed: the scripts get OnApplicationQuit.
				Application.Quit();
				return;
			case "click":
				Click(rest);
				break;
			case "key":
				// Down, one frame so a frame sees the key held, then up; the Frames(1) at the end
				// of Run lets the release be seen too.
				Input.SetKey(Key(rest), true);
				Frames(1);
				Input.SetKey(Key(rest), false);
				break;
			case "keydown":
				Input.SetKey(Key(rest), true);
				break;
			case "keyup":
				Input.SetKey(Key(rest), false);
				break;
			case "button":
				Input.SetButton(rest, true);
				Frames(1);
				Input.SetButton(rest, false);
				break;
			case "buttondown":
				Input.SetButton(rest, true);
				break;
			case "buttonup":
				Input.SetButton(rest, false);
				break;
			case "axis":
			{
				// The last space splits name from value, so the name may hold spaces: "P1_LS X
				// Axis -1" sets axis "P1_LS X Axis" to -1.
				int space = rest.LastIndexOf(' ');
				if (space < 0)
				{
					throw new FormatException("axis NAME VALUE");
				}
				Input.SetAxis(rest.Substring(0, space), Number(rest.Substring(space + 1)));
				break;
			}
			case "pads":
			{
				// "pads 2 Xbox" gives "Xbox 1" and "Xbox 2"; "pads 2" gives "Gamepad 1" and
				// "Gamepad 2"; "pads 0" passes an empty list. An empty rest reaches Int("") and
				// prints its error.
				string[] count = rest.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
				string[] names = new string[Int(count.Length > 0 ? count[0] : rest)];
				for (int i = 0; i < names.Length; i++)
				{
					names[i] = (count.Length > 1 ? count[1].Trim() : "Gamepad") + " " + (i + 1);
				}
				Input.SetJoystickNames(names);
				break;
			}
			case "move":
				Input.SetMousePosition(Point(rest));
				break;
			case "press":
			case "release":
				// The pointer moves first so the button change happens at the given point.
				Input.SetMousePosition(Point(rest));
				Input.SetMouseButton(0, command == "press");
				break;
			case "touch":
			case "lift":
			{
				// Space or comma separated, so "touch 100,200 1" and "touch 100 200" both work;
				// true keeps the finger down (or moves it), false lifts it.
				string[] xyf = rest.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
				if (xyf.Length < 2 || xyf.Length > 3)
				{
					throw new FormatException(command + " X Y [FINGER]");
				}
				int finger = xyf.Length > 2 ? Int(xyf[2]) : 0;
				Input.SetTouch(finger, new Vector2(Number(xyf[0]), Number(xyf[1])), command == "touch");
				break;
			}
			case "slider":
			case "dropdown":
			case "type":
				SetValue(command, rest);
				break;
			case "toggle":
			{
				// Find<Toggle> prints "NAME is no toggle." when the object lacks one; a real
				// toggle is then clicked like a pointer would, which looks the object up again.
				Toggle toggle = Find<Toggle>(rest);
				if (toggle)
				{
					Click(rest);
				}
				break;
			}
			default:
				Out.AppendLine("Unknown command '" + command + "'. Type help for the commands.");
				return;
		}
		// Every case that breaks out of the switch gets one frame here so the game reads the new
		// input; help, show, wait, quit and unknown commands return before it.
		Frames(1);
	}

	static void Frames(int n)
	{
		// Stepping stops as soon as a quit is requested, so "wait 100" ends early after a quit;
		// zero or a negative count steps nothing.
		for (int i = 0; i < n && !EngineHost.QuitRequested; i++)
		{
			EngineHost.Step();
		}
	}

	static int Int(string s)
	{
		int n;
		// Invariant culture keeps "0.5" a number whatever the machine's locale.
		if (!int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
		{
			throw new FormatException("'" + s + "' is no whole number.");
		}
		return n;
	}

	static float Number(string s)
	{
		float n;
		if (!float.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out n))
		{
			throw new FormatException("'" + s + "' is no number.");
		}
		return n;
	}

	static Vector3 Point(string s)
	{
		string[] xy = s.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
		if (xy.Length != 2)
		{
			throw new FormatException("A point is X Y (screen pixels, 0 0 at the bottom left).");
		}
		return new Vector3(Number(xy[0]), Number(xy[1]), 0);
	}

	static KeyCode Key(string s)
	{
		KeyCode key;
		// Case is ignored, so "escape" and "Escape" give the same key.
		if (!Enum.TryParse(s.Trim(), true, out key))
		{
			throw new FormatException("No key '" + s + "'.");
		}
		return key;
	}

	/// <summary>
	/// The pointer's click: down on the object (it is selected), a frame, then up and click, as a
	/// mouse press and release over it. A control that cannot be clicked ignores it.
	/// </summary>
	void Click(string name)
	{
		GameObject go = Find(name);
		if (!go)
		{
			return;
		}
		// Looked up in parents too, so clicking a button's label text finds the button. A control
		// that can't be clicked gets a note, yet the events below are still sent and its own
		// handlers decide.
		Selectable selectable = go.GetComponentInParent<Selectable>();
		if (selectable && !selectable.IsInteractable())
		{
			Out.AppendLine(name + " can't be clicked now.");
		}
		PointerEventData data = new PointerEventData(EventSystem.current);
		data.button = PointerEventData.InputButton.Left;
		data.position = ScreenPoint(go);
		data.pressPosition = data.position;
		// Enter, then down; ExecuteHierarchy climbs the parents and returns the object that took
		// the down event, which then also gets up and click.
		ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerEnterHandler);
		GameObject pressed = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
		// When nothing handles pointer down, the click still goes to the nearest click handler up
		// the hierarchy.
		if (!pressed)
		{
			pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
		}
		// One frame between down and up lets the pressed state show; if that frame requests a
		// quit, up and click are skipped.
		Frames(1);
		if (pressed && !EngineHost.QuitRequested)
		{
			ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerUpHandler);
			ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerClickHandler);
		}
	}

	void SetValue(string command, string rest)
	{
		// The first space ends the name, so the name can't hold spaces but the value can: "type
		// Chat hello there" types "hello there" into Chat.
		int space = rest.IndexOf(' ');
		if (space < 0)
		{
			throw new FormatException(command + " NAME VALUE");
		}
		string name = rest.Substring(0, space);
		string value = rest.Substring(space + 1).Trim();
		Selectable selectable = Find<Selectable>(name);
		if (!selectable)
		{
			return;
		}
		// A control that can't be changed is left untouched and not selected.
		if (!selectable.IsInteractable())
		{
			Out.AppendLine(name + " can't be changed now.");
			return;
		}
		// Using a control selects it, as the pointer does.
		if (EventSystem.current && selectable.navigation.mode != Navigation.Mode.None)
		{
			EventSystem.current.SetSelectedGameObject(selectable.gameObject);
		}
		if (command == "slider" && selectable is Slider)
		{
			((Slider)selectable).value = Number(value);
		}
		else if (command == "dropdown" && selectable is Dropdown)
		{
			Dropdown dropdown = (Dropdown)selectable;
			// Option text is tried first, case-insensitively, then a number: "dropdown Res 2"
			// picks index 2 unless an option reads "2". Neither gives a printed error.
			int index = dropdown.options.FindIndex(o => string.Equals(o.text, value, StringComparison.OrdinalIgnoreCase));
			dropdown.value = index >= 0 ? index : Int(value);
		}
		else if (command == "type" && selectable is InputField)
		{
			InputField field = (InputField)selectable;
			// The text is set between activating and deactivating the field, so it is entered as
			// through a focused field rather than assigned cold.
			field.ActivateInputField();
			field.text = value;
			field.DeactivateInputField();
		}
		else
		{
			// The command and the control kind don't match, e.g. "slider" on a button prints "NAME
			// is a button."
			Out.AppendLine(name + " is a " + Kind(selectable) + ".");
		}
	}

	T Find<T>(string name) where T : Component
	{
		GameObject go = Find(name);
		// Only the object itself is searched, not its parents or children. When no object is
		// found, Find has already printed why and null comes back.
		T component = go ? go.GetComponent<T>() : null;
		if (go && !component)
		{
			Out.AppendLine(name + " is no " + typeof(T).Name.ToLowerInvariant() + ".");
		}
		return component;
	}

	/// <summary>
	/// The shown object of that name: one that can be clicked first, else the newest.
	/// </summary>
	GameObject Find(string name)
	{
		GameObject found = null;
		// Every Transform is scanned on each call. A match replaces the current pick unless the
		// pick is an interactable control and the match isn't, so the result is the last
		// interactable match in FindObjectsOfType order, else the last match of any kind.
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			if (t.name != name || !Shown(t))
			{
				continue;
			}
			Selectable selectable = t.GetComponent<Selectable>();
			if (!found || (selectable && selectable.IsInteractable()) || !found.GetComponent<Selectable>() || !found.GetComponent<Selectable>().IsInteractable())
			{
				found = t.gameObject;
			}
		}
		if (!found)
		{
			Out.AppendLine("No " + name + " is shown now.");
		}
		return found;
	}

	/// <summary>
	/// Active, and not in a menu panel that is closing (its hiding animation would hide it).
	/// </summary>
	static bool Shown(Transform t)
	{
		// activeInHierarchy is false when the object or any parent is inactive.
		if (!t.gameObject.activeInHierarchy)
		{
			return false;
		}
		// The object and each ancestor are checked; one enabled CYETimedDeactivate anywhere above
		// hides the whole branch.
		for (; t; t = t.parent)
		{
			CYETimedDeactivate closing = t.GetComponent<CYETimedDeactivate>();
			if (closing && closing.enabled)
			{
				return false;
			}
		}
		return true;
	}

	static Vector2 ScreenPoint(GameObject go)
	{
		// For UI, the rect's centre in world space, which for a screen-space overlay canvas is
		// screen pixels; canvases are updated first so layout changed this frame counts. Other
		// objects are projected through the main camera, or give 0 0 without one.
		RectTransform rt = go.transform as RectTransform;
		if (rt && go.GetComponentInParent<Canvas>())
		{
			Canvas.ForceUpdateCanvases();
			return rt.TransformPoint(rt.rect.center);
		}
		return Camera.main ? (Vector2)Camera.main.WorldToScreenPoint(go.transform.position) : Vector2.zero;
	}

	static string At(GameObject go)
	{
		Vector2 p = ScreenPoint(go);
		return " at " + Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.y);
	}

	static string Kind(Selectable s)
	{
		// Known control types get a plain word; any other Selectable is named by its class in
		// lower case.
		return s is Button ? "button" : s is Toggle ? "toggle" : s is Slider ? "slider" : s is Dropdown ? "dropdown" : s is InputField ? "input field" : s.GetType().Name.ToLowerInvariant();
	}

	static string Value(Selectable s)
	{
		if (s is Toggle)
		{
			return ((Toggle)s).isOn ? " on" : " off";
		}
		if (s is Slider)
		{
			Slider slider = (Slider)s;
			return " = " + slider.value.ToString(CultureInfo.InvariantCulture) + " (" + slider.minValue.ToString(CultureInfo.InvariantCulture) + ".." + slider.maxValue.ToString(CultureInfo.InvariantCulture) + ")";
		}
		if (s is Dropdown)
		{
			Dropdown dropdown = (Dropdown)s;
			// A dropdown prints its caption and every option, e.g. = "Low" of [Low, High].
			List<string> options = dropdown.options.ConvertAll(o => o.text);
			return " = \"" + (dropdown.captionText ? dropdown.captionText.text : string.Empty) + "\" of [" + string.Join(", ", options) + "]";
		}
		if (s is InputField)
		{
			return " = \"" + ((InputField)s).text + "\"";
		}
		return string.Empty;
	}

	/// <summary>
	/// The label of a control: its first shown text (not an input field's own text).
	/// </summary>
	static string Label(Selectable s)
	{
		// Input fields and dropdowns show their text in Value instead, so they get no label.
		if (s is InputField || s is Dropdown)
		{
			return string.Empty;
		}
		foreach (Text text in s.GetComponentsInChildren<Text>())
		{
			if (Visible(text))
			{
				return " \"" + OneLine(text.text) + "\"";
			}
		}
		return string.Empty;
	}

	static bool Visible(Text text)
	{
		// Alpha at or below 0.01 counts as faded out and is not reported.
		return text.enabled && text.color.a > 0.01f && text.text.Length > 0;
	}

	static string OneLine(string s)
	{
		// "A\r\nB" becomes "A / B", keeping each reported item on one line.
		return s.Replace("\r", string.Empty).Replace("\n", " / ");
	}

	/// <summary>
	/// The scene; the shown texts and controls in the order of the hierarchy; the world's objects.
	/// </summary>
	void Show()
	{
		Out.AppendLine("Scene: " + SceneManager.GetActiveScene().name);
		// Roots are objects without a parent; each is then walked depth-first in child order, so
		// the lists follow the hierarchy within each root.
		List<Transform> roots = new List<Transform>();
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			if (!t.parent)
			{
				roots.Add(t);
			}
		}
		StringBuilder texts = new StringBuilder();
		StringBuilder controls = new StringBuilder();
		foreach (Transform root in roots)
		{
			Walk(root, texts, controls);
		}
		Out.Append("Texts:\n").Append(texts);
		Out.Append("Controls:\n").Append(controls);
		GameObject selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
		if (selected)
		{
			Out.AppendLine("Selected: " + selected.name);
		}
		// The pads' cursors, where the pads point.
		foreach (CYEPadController pad in UnityEngine.Object.FindObjectsOfType<CYEPadController>())
		{
			if (pad.PadCursor && pad.PadCursor.activeInHierarchy)
			{
				Out.AppendLine("Pad " + (pad.PadID + 1) + " cursor of " + pad.OwningPlayer + At(pad.PadCursor));
			}
		}
		ShowWorld();
	}

	static void Walk(Transform t, StringBuilder texts, StringBuilder controls)
	{
		if (!Shown(t))
		{
			return;
		}
		Selectable selectable = t.GetComponent<Selectable>();
		// A disabled Selectable is not listed as a control; its object is walked like any other.
		if (selectable && selectable.enabled)
		{
			controls.Append("  ").Append(t.name).Append(" (").Append(Kind(selectable)).Append(")").Append(Label(selectable)).Append(Value(selectable)).Append(At(t.gameObject));
			controls.AppendLine(selectable.IsInteractable() ? string.Empty : " - can't be clicked");
			// The texts of a control are its label; an open dropdown's list shows its items.
			Transform list = selectable is Dropdown ? t.Find("Dropdown List") : null;
			if (list)
			{
				Walk(list, texts, controls);
			}
			return;
		}
		Text text = t.GetComponent<Text>();
		if (text && Visible(text))
		{
			texts.Append("  ").Append(t.name).Append(": ").AppendLine(OneLine(text.text));
		}
		// A goal's checkbox shows its state by its picture (none, yes, no).
		Image image = t.GetComponent<Image>();
		// Only images whose name holds "Checkbox" are reported, by their sprite's name.
		if (image && image.enabled && image.sprite && t.name.Contains("Checkbox"))
		{
			texts.Append("  ").Append(t.name).Append(": [").Append(image.sprite.name).AppendLine("]");
		}
		foreach (Transform child in t)
		{
			Walk(child, texts, controls);
		}
	}

	static string Owner(CYE_PLAYER player)
	{
		return player == CYE_PLAYER.NONE ? "nobody" : player.ToString();
	}

	/// <summary>
	/// Tiles with their owner and what stands on them, then the squads, items and tribute icons.
	/// </summary>
	void ShowWorld()
	{
		StringBuilder world = new StringBuilder();
		foreach (CYETileController tile in UnityEngine.Object.FindObjectsOfType<CYETileController>())
		{
			world.Append("  tile ").Append(tile.name).Append(" of ").Append(Owner(tile.Player));
			if (tile.BuildingOnTile)
			{
				world.Append(", building ").Append(tile.BuildingOnTile.name).Append(" of ").Append(Owner(tile.BuildingOnTile.OwnerPlayer));
			}
			if (tile.ResourceOnTile)
			{
				world.Append(", resource ").Append(tile.ResourceOnTile.Type);
			}
			// MorphProgress is a fraction: 0.456 prints as 45%.
			if (tile.MorphingPlayer != CYE_PLAYER.NONE && tile.MorphProgress > 0)
			{
				world.Append(", taken by ").Append(tile.MorphingPlayer).Append(" ").Append(Mathf.FloorToInt(tile.MorphProgress * 100)).Append("%");
			}
			if (tile.DuringCombat)
			{
				world.Append(", fighting");
			}
			if (!tile.IsAchievable)
			{
				world.Append(", can't be reached");
			}
			if (tile.StoryBattleOnTile)
			{
				world.Append(", battle ").Append(tile.StoryBattleOnTile.name).Append(tile.StoryBattleOnTile.IsWon() ? " (won)" : string.Empty);
			}
			world.AppendLine(WorldLabel(tile.gameObject) + At(tile.gameObject));
		}
		foreach (CYESquadController squad in UnityEngine.Object.FindObjectsOfType<CYESquadController>())
		{
			world.Append("  squad ").Append(squad.name).Append(" of ").Append(Owner(squad.Player));
			if (squad.SquadType.Length > 0)
			{
				world.Append(", ").Append(squad.SquadType);
			}
			// The summed health of active and inactive people, rounded up: 12.2 prints as 13.
			world.Append(", people ").Append(Mathf.Ceil(squad.PeopleHPSumValue + squad.InactivePeopleHPSumValue).ToString(CultureInfo.InvariantCulture));
			if (squad.InactivePeople.Count > 0)
			{
				world.Append(" (").Append(squad.InactivePeople.Count).Append(" walking)");
			}
			if (squad.SquadTile)
			{
				world.Append(" on ").Append(squad.SquadTile.name);
			}
			world.Append(WorldLabel(squad.gameObject) + At(squad.gameObject));
			if (squad.People.Count + squad.InactivePeople.Count > 0)
			{
				Vector2 people = Camera.main.WorldToScreenPoint(squad.AvargePeoplePosition);
				world.Append(", people at ").Append(Mathf.RoundToInt(people.x)).Append(" ").Append(Mathf.RoundToInt(people.y));
			}
			if (squad.MovementPath.Count > 0)
			{
				// The count of tiles still on the path; WaitForTileSeizure changes the wording
				// only.
				world.Append(", ").Append(squad.WaitForTileSeizure ? "waiting to go " : "going ").Append(squad.MovementPath.Count).Append(" tiles on");
			}
			world.AppendLine();
		}
		if (CYEMainResourcesController.Get())
		{
			foreach (CYEResourcesInfoData data in CYEMainResourcesController.Get().ResourcesQuantityForPlayer1)
			{
				// Stock is floored for printing: 3.9 food shows as 3.
				world.Append("  PLAYER1 holds ").Append(data.Type).Append(" ").AppendLine(Mathf.FloorToInt(data.Quantity).ToString(CultureInfo.InvariantCulture));
			}
			foreach (CYEResourcesInfoData data in CYEMainResourcesController.Get().ResourcesQuantityForPlayer2)
			{
				world.Append("  PLAYER2 holds ").Append(data.Type).Append(" ").AppendLine(Mathf.FloorToInt(data.Quantity).ToString(CultureInfo.InvariantCulture));
			}
		}
		foreach (CYEItem item in UnityEngine.Object.FindObjectsOfType<CYEItem>())
		{
			// The item's tile is looked up by its position, and only when a world controller
			// exists.
			CYETileController tile = CYEWorldController.Get() ? CYEWorldController.Get().GetTileControllerAt(item.transform.position) : null;
			world.Append("  item ").Append(item.NameID).Append(" of ").Append(Owner(item.OwnerPlayer));
			world.Append(tile ? " on " + tile.name : string.Empty).AppendLine(At(item.gameObject));
		}
		foreach (CYETributeIcon icon in UnityEngine.Object.FindObjectsOfType<CYETributeIcon>())
		{
			world.Append("  tribute ").Append(icon.TributeType).Append(" ").Append(icon.TributeCount).AppendLine(At(icon.gameObject));
		}
		// The World section, with its speed header, appears only when some world object was found,
		// so menu scenes show none.
		if (world.Length > 0)
		{
			// The game's speed: 0 while it is paused.
			Out.Append("World (speed ").Append(Time.timeScale.ToString(CultureInfo.InvariantCulture)).Append("):\n").Append(world);
		}
	}

	/// <summary>
	/// The text shown on a world object (a text mesh under it), if any.
	/// </summary>
	static string WorldLabel(GameObject go)
	{
		foreach (TextMesh mesh in go.GetComponentsInChildren<TextMesh>())
		{
			if (mesh.text != null && mesh.text.Length > 0)
			{
				return " \"" + OneLine(mesh.text) + "\"";
			}
		}
		return string.Empty;
	}
}
