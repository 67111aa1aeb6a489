using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builders of the plain objects a scene holds: UI elements laid out in their parent (x, y from
/// the parent's centre) and blank placeholders for art and sound.
/// </summary>
public static class CYEStartUI
{
	/// <summary>
	/// A blank placeholder sprite with a name.
	/// </summary>
	public static Sprite Sprite(string name)
	{
		Sprite sprite = UnityEngine.Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f));
		sprite.name = name;
		return sprite;
	}

	/// <summary>
	/// A silent placeholder clip with a name.
	/// </summary>
	public static AudioClip Clip(string name, float seconds = 1f)
	{
		return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);
	}

	public static GameObject Node(Transform parent, string name, float x = 0, float y = 0, float w = 100, float h = 100, bool active = true)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		RectTransform rt = (RectTransform)go.transform;
		if (parent)
		{
			rt.SetParent(parent, false);
		}
		rt.anchoredPosition = new Vector2(x, y);
		rt.sizeDelta = new Vector2(w, h);
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// A screen-sized panel with a background image.
	/// </summary>
	public static GameObject Panel(Transform parent, string name, bool active = false)
	{
		GameObject go = Node(parent, name, 0, 0, 1280, 720, active);
		go.AddComponent<Image>().color = new Color(0, 0, 0, 0.5f);
		return go;
	}

	/// <summary>
	/// The loading screen that fades out the scene before the next one loads (over the rest).
	/// </summary>
	public static void LoadingScreen(Transform parent)
	{
		GameObject loading = Node(parent, "LoadingScreenUI", 0, 0, 1280, 720);
		CYELoadingScreenUI loadingScreen = loading.AddComponent<CYELoadingScreenUI>();
		loadingScreen.BackgroundImage = Node(loading.transform, "Background", 0, 0, 1280, 720, false).AddComponent<Image>();
		loadingScreen.BackgroundImage.color = new Color(0, 0, 0, 0);
		loadingScreen.LoadingTextParent = Node(loading.transform, "LoadingText", 0, 0, 400, 60, false);
		Label(loadingScreen.LoadingTextParent.transform, "Text", "Loading...", 0, 0, 400, 60);
	}

	public static Image Picture(Transform parent, string name, float x = 0, float y = 0, float w = 40, float h = 40, bool active = true)
	{
		Image image = Node(parent, name, x, y, w, h, active).AddComponent<Image>();
		image.sprite = Sprite(name);
		return image;
	}

	public static Text Label(Transform parent, string name, string text, float x = 0, float y = 0, float w = 300, float h = 40, bool active = true)
	{
		Text label = Node(parent, name, x, y, w, h, active).AddComponent<Text>();
		label.text = text;
		label.fontSize = 30;
		label.raycastTarget = false;
		return label;
	}

	/// <summary>
	/// A button with its image and a "Text" label.
	/// </summary>
	public static Button Button(Transform parent, string name, string label, float x = 0, float y = 0, float w = 240, float h = 50)
	{
		GameObject go = Node(parent, name, x, y, w, h);
		Image image = go.AddComponent<Image>();
		image.sprite = Sprite(name);
		Button button = go.AddComponent<Button>();
		button.targetGraphic = image;
		Label(go.transform, "Text", label, 0, 0, w, h);
		return button;
	}

	/// <summary>
	/// An on/off button of the settings: an "ImageYes" and an "ImageNo" child and an ON/OFF label.
	/// </summary>
	public static Button Switch(Transform parent, string name, float x, float y)
	{
		Button button = Button(parent, name, "ON", x, y, 120, 50);
		Picture(button.transform, "ImageYes", -40, 0);
		Picture(button.transform, "ImageNo", -40, 0, 40, 40, false);
		return button;
	}

	public static Slider Slider(Transform parent, string name, float x, float y, float maxValue)
	{
		GameObject go = Node(parent, name, x, y, 300, 30);
		Image image = go.AddComponent<Image>();
		Slider slider = go.AddComponent<Slider>();
		slider.targetGraphic = image;
		slider.wholeNumbers = true;
		slider.maxValue = maxValue;
		return slider;
	}

	/// <summary>
	/// A dropdown with its caption ("Label") and the hidden template of its open list (an "Item"
	/// toggle with its label), which a pad opens and walks.
	/// </summary>
	public static Dropdown Dropdown(Transform parent, string name, float x, float y)
	{
		GameObject go = Node(parent, name, x, y, 240, 50);
		Image image = go.AddComponent<Image>();
		Dropdown dropdown = go.AddComponent<Dropdown>();
		dropdown.targetGraphic = image;
		dropdown.captionText = Label(go.transform, "Label", string.Empty, 0, 0, 240, 50);
		GameObject template = Node(go.transform, "Template", 0, -100, 240, 150, false);
		template.AddComponent<Image>();
		GameObject item = Node(template.transform, "Item", 0, 50, 240, 40);
		Toggle toggle = item.AddComponent<Toggle>();
		toggle.targetGraphic = item.AddComponent<Image>();
		Label(item.transform, "Item Label", string.Empty, 0, 0, 240, 40);
		dropdown.template = (RectTransform)template.transform;
		return dropdown;
	}

	/// <summary>
	/// An input field with its "Text" and "Placeholder".
	/// </summary>
	public static InputField Field(Transform parent, string name, string placeholder, float x, float y)
	{
		GameObject go = Node(parent, name, x, y, 300, 50);
		Image image = go.AddComponent<Image>();
		InputField field = go.AddComponent<InputField>();
		field.targetGraphic = image;
		field.placeholder = Label(go.transform, "Placeholder", placeholder, 0, 0, 300, 50);
		field.textComponent = Label(go.transform, "Text", string.Empty, 0, 0, 300, 50);
		return field;
	}
}
