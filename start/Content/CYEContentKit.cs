using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Shared pieces of the code-built scenes: plain objects, placeholder art, camera, event system,
/// the world controller with its containers, tiles, squads, buildings, resources and UI objects.
/// </summary>
public static class CYEContentKit
{
	static readonly Dictionary<string, Sprite> Sprites = new Dictionary<string, Sprite>();

	/// <summary>
	/// A new object under parent (null: a root) at a local position, with the given components.
	/// </summary>
	public static GameObject Obj(string name, Transform parent, Vector3 localPosition, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent)
		{
			go.transform.SetParent(parent, false);
		}
		go.transform.localPosition = localPosition;
		foreach (Type t in components)
		{
			go.AddComponent(t);
		}
		return go;
	}

	public static GameObject Obj(string name, Transform parent, params Type[] components)
	{
		return Obj(name, parent, Vector3.zero, components);
	}

	/// <summary>
	/// A blank placeholder sprite of the given name (one per name).
	/// </summary>
	public static Sprite Art(string name)
	{
		Sprite s;
		if (!Sprites.TryGetValue(name, out s) || s == null)
		{
			s = Sprite.Create(new Texture2D(32, 32), new Rect(0, 0, 32, 32), new Vector2(0.5f, 0.5f), 32f);
			s.name = name;
			Sprites[name] = s;
		}
		return s;
	}

	public static SpriteRenderer Look(GameObject go, string spriteName)
	{
		SpriteRenderer r = go.GetComponent<SpriteRenderer>() ?? go.AddComponent<SpriteRenderer>();
		r.sprite = Art(spriteName);
		return r;
	}

	/// <summary>
	/// The scene's main camera (orthographic, with the camera controller) and its event system.
	/// </summary>
	public static Camera CameraAndEvents(Vector3 position, float size)
	{
		GameObject cam = Obj("Main Camera", null, position + new Vector3(0, 0, -10), typeof(Camera), typeof(CYECameraController));
		cam.tag = "MainCamera";
		Camera c = cam.GetComponent<Camera>();
		c.orthographic = true;
		c.orthographicSize = size;
		Obj("EventSystem", null, typeof(EventSystem), typeof(StandaloneInputModule));
		return c;
	}

	/// <summary>
	/// The world controller's object with the children it looks up (Tiles, Squads, Buildings,
	/// Resources with the resources controller, Items) and a switched-off water render.
	/// </summary>
	public static CYEWorldController World(string name)
	{
		GameObject go = Obj(name, null, typeof(CYEWorldController), typeof(CYEWaterRender));
		go.GetComponent<CYEWaterRender>().enabled = false;
		Obj("Tiles", go.transform);
		Obj("Squads", go.transform);
		Obj("Buildings", go.transform);
		Obj("Resources", go.transform, typeof(CYEMainResourcesController));
		Obj("Items", go.transform);
		return go.GetComponent<CYEWorldController>();
	}

	public static Transform Child(Component c, string name)
	{
		return c.transform.FindChild(name);
	}

	/// <summary>
	/// A w by h grid of tiles under parent, the lower left one at origin; owner(x, y) gives each
	/// tile's side.
	/// </summary>
	public static CYETileController[,] Tiles(Transform parent, Vector3 origin, int w, int h, Func<int, int, CYE_PLAYER> owner)
	{
		CYETileController[,] tiles = new CYETileController[w, h];
		for (int x = 0; x < w; x++)
		{
			for (int y = 0; y < h; y++)
			{
				tiles[x, y] = Tile(parent, origin + new Vector3(x, y, 0), "Tile_" + x + "_" + y, owner(x, y));
			}
		}
		return tiles;
	}

	public static CYETileController Tile(Transform parent, Vector3 position, string name, CYE_PLAYER owner)
	{
		GameObject go = Obj(name, parent, typeof(CYETileController), typeof(BoxCollider2D));
		go.transform.position = position;
		Look(go, "tile_grass");
		CYETileController tile = go.GetComponent<CYETileController>();
		tile.Player = owner;
		tile.MorphingSpeedPerPerson = 0.1f;
		return tile;
	}

	/// <summary>
	/// A squad of a side standing on a tile: its clickable mesh (tagged "SquadClickable") and
	/// people children (one whole person each), listed in the squad as standing people.
	/// </summary>
	public static CYESquadController Squad(Transform parent, CYETileController tile, CYE_PLAYER player, string type, int people)
	{
		GameObject go = Obj("Squad_" + player + "_" + type + "_" + tile.name, parent, typeof(CYESquadController));
		go.transform.position = tile.transform.position;
		CYESquadController squad = go.GetComponent<CYESquadController>();
		squad.Player = player;
		squad.SquadType = type;
		squad.SquadSymbol = Art("symbol_" + type);
		squad.GlobalMovementCooldown = 0.1f;

		GameObject mesh = Obj("ClickableMesh", go.transform, typeof(BoxCollider2D));
		mesh.tag = "SquadClickable";
		squad.ClickableMesh = mesh;

		for (int i = 0; i < people; i++)
		{
			GameObject p = Obj("Person_" + i, go.transform, new Vector3(0.15f * (i % 3) - 0.15f, 0.15f * (i / 3) - 0.15f, 0), typeof(CYESquadPersonController));
			Look(p, "person_" + type);
			CYESquadPersonController person = p.GetComponent<CYESquadPersonController>();
			person.MySquad = squad;
			person.Player = player;
			person.HPFracture = 1f;
			person.IsActive = true;
			squad.People.AddLast(person.LLNode);
		}
		squad.PeopleHPSum = people;
		return squad;
	}

	public static CYEBuildingController Building(Transform parent, CYETileController tile, CYE_PLAYER owner, string kind)
	{
		GameObject go = Obj("Building_" + kind + "_" + tile.name, parent, typeof(CYEBuildingController));
		go.transform.position = tile.transform.position;
		Look(go, "building_" + kind);
		CYEBuildingController b = go.GetComponent<CYEBuildingController>();
		b.OwnerPlayer = owner;
		return b;
	}

	public static CYEResourceController Resource(Transform parent, CYETileController tile, string type)
	{
		GameObject go = Obj("Resource_" + type + "_" + tile.name, parent, typeof(CYEResourceController));
		go.transform.position = tile.transform.position;
		Look(go, "resource_" + type);
		CYEResourceController r = go.GetComponent<CYEResourceController>();
		r.Type = type;
		r.SpriteUI = Art("resource_ui_" + type);
		r.ExtractingArea = new Rect(-0.4f, -0.4f, 0.8f, 0.8f);
		return r;
	}

	// ---- UI ----

	/// <summary>
	/// A screen-space canvas root with the given UI scripts.
	/// </summary>
	public static GameObject Canvas(string name, params Type[] scripts)
	{
		GameObject go = Obj(name, null, typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster));
		foreach (Type t in scripts)
		{
			go.AddComponent(t);
		}
		return go;
	}

	public static GameObject Panel(string name, Transform parent, bool active = true)
	{
		GameObject go = Obj(name, parent, typeof(RectTransform), typeof(Image));
		go.SetActive(active);
		return go;
	}

	public static Text Label(string name, Transform parent, string text)
	{
		GameObject go = Obj(name, parent, typeof(RectTransform), typeof(Text));
		Text t = go.GetComponent<Text>();
		t.text = text;
		return t;
	}

	/// <summary>
	/// A button with a text child; click (may be null) is its onClick listener.
	/// </summary>
	public static Button Button(string name, Transform parent, string label, UnityEngine.Events.UnityAction click)
	{
		GameObject go = Obj(name, parent, typeof(RectTransform), typeof(Image), typeof(Button));
		Label("Text", go.transform, label);
		Button b = go.GetComponent<Button>();
		if (click != null)
		{
			b.onClick.AddListener(click);
		}
		return b;
	}

	/// <summary>
	/// Fills every public UI field of a script that is still empty (GameObject, Text, Button,
	/// Image, Animator, arrays of them) with a new object named like the field. The object goes
	/// under the panel field its prefix names (e.g. "SS_" under the field in prefixes["SS_"]),
	/// else under root. A GameObject field whose name ends in "Button" becomes a button; the
	/// others become panels (buttons wired by the callers).
	/// </summary>
	public static void FillUI(MonoBehaviour ui, Transform root, Dictionary<string, string> prefixes)
	{
		foreach (FieldInfo f in ui.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (f.GetValue(ui) != null && !(f.GetValue(ui) is UnityEngine.Object && !(UnityEngine.Object)f.GetValue(ui)))
			{
				continue;
			}
			Type t = f.FieldType;
			if (t.IsArray)
			{
				f.SetValue(ui, Array.CreateInstance(t.GetElementType(), 0));
				continue;
			}
			Transform parent = root;
			if (prefixes != null)
			{
				foreach (KeyValuePair<string, string> p in prefixes)
				{
					FieldInfo pf;
					if (f.Name.StartsWith(p.Key) && (pf = ui.GetType().GetField(p.Value)) != null && pf.GetValue(ui) is GameObject)
					{
						parent = ((GameObject)pf.GetValue(ui)).transform;
					}
				}
			}
			if (t == typeof(GameObject))
			{
				f.SetValue(ui, f.Name.EndsWith("Button") ? Button(f.Name, parent, f.Name, null).gameObject : Panel(f.Name, parent));
			}
			else if (t == typeof(Text))
			{
				f.SetValue(ui, Label(f.Name, parent, string.Empty));
			}
			else if (t == typeof(Button))
			{
				f.SetValue(ui, Button(f.Name, parent, f.Name, null));
			}
			else if (t == typeof(Image) || t == typeof(Animator))
			{
				f.SetValue(ui, Obj(f.Name, parent, typeof(RectTransform), t).GetComponent(t));
			}
		}
	}

	/// <summary>
	/// Puts a UI object at x, y from its parent's centre with a size.
	/// </summary>
	public static void Place(Component c, float x, float y, float w, float h)
	{
		RectTransform rt = (RectTransform)c.transform;
		rt.anchoredPosition = new Vector2(x, y);
		rt.sizeDelta = new Vector2(w, h);
	}

	public static void Place(GameObject go, float x, float y, float w, float h)
	{
		Place(go.transform, x, y, w, h);
	}

	/// <summary>
	/// The button (Button component or GameObject) in a script's field, with a listener added.
	/// </summary>
	public static void Wire(MonoBehaviour ui, string field, UnityEngine.Events.UnityAction click)
	{
		object v = ui.GetType().GetField(field).GetValue(ui);
		Button b = v is Button ? (Button)v : ((GameObject)v).GetComponent<Button>();
		b.onClick.AddListener(click);
	}

	/// <summary>
	/// The dialogue UI on its own canvas (or on a given panel): statement, actors and buttons. A
	/// click on the panel (anywhere off its buttons) writes out or moves on; skip and close end
	/// the dialogue.
	/// </summary>
	public static CYEDialogueUI DialogueUI(GameObject panel = null)
	{
		CYEDialogueUI ui = Canvas("DialogueUI", typeof(CYEDialogueUI)).GetComponent<CYEDialogueUI>();
		ui.DialoguePanel = panel ? panel : Panel("DialoguePanel", ui.transform, false);
		FillUI(ui, ui.DialoguePanel.transform, null);
		Place(ui.DialoguePanel, 0, 0, 1280, 720);
		// The whole panel, under the rest, takes the click on the panel.
		Button panelClick = Button("DialoguePanelClick", ui.DialoguePanel.transform, "Next", ui.OnPanelClick);
		panelClick.transform.SetAsFirstSibling();
		Place(panelClick, 0, 0, 1280, 720);
		Place(ui.StatementText, 0, -180, 900, 120);
		Place(ui.LeftActor, -500, -100, 160, 200);
		Place(ui.RightActor, 500, -100, 160, 200);
		Place(ui.SkipButton, 520, 310, 200, 50);
		Place(ui.CloseButton, 520, 310, 200, 50);
		Place(ui.IUnderstandButton, 0, -300, 240, 50);
		Place(ui.BuyButton, -300, -300, 240, 50);
		Wire(ui, "CloseButton", ui.CloseDialogue);
		Wire(ui, "SkipButton", ui.CloseDialogue);
		Wire(ui, "IUnderstandButton", ui.OnIUnderstandClick);
		return ui;
	}
}
