// Stand-in for the Unity engine (not the engine itself): keeps its contract so the game's scripts run without it. No rendering.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	// Show() copies the (inactive) template into an active "Dropdown List" below the template's
	// parent, with one copy of the template's Toggle per option; picking one sets the value.
	public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
	{
		[Serializable]
		public class OptionData
		{
			public string text;
			public Sprite image;

			public OptionData() { }
			public OptionData(string text) { this.text = text; }
			public OptionData(Sprite image) { this.image = image; }
			public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int> { }

		public RectTransform template;
		public Text captionText;
		public Image captionImage;
		public List<OptionData> options = new List<OptionData>();
		public DropdownEvent onValueChanged = new DropdownEvent();
		[SerializeField] int m_Value;

		// The open list (not copied by Instantiate).
		[NonSerialized] GameObject m_Dropdown;
		[NonSerialized] readonly List<Toggle> m_Items = new List<Toggle>();

		// Clamped to the options; a change shows it and fires onValueChanged.
		public int value
		{
			get { return m_Value; }
			set
			{
				if (options.Count == 0)
					return;
				int v = Mathf.Clamp(value, 0, options.Count - 1);
				if (v == m_Value)
					return;
				m_Value = v;
				RefreshShownValue();
				onValueChanged.Invoke(m_Value);
			}
		}

		protected override void Start()
		{
			base.Start();
			RefreshShownValue();
		}

		public void RefreshShownValue()
		{
			OptionData data = options.Count > 0 && m_Value >= 0 && m_Value < options.Count ? options[m_Value] : new OptionData();
			if (captionText != null)
				captionText.text = data.text ?? string.Empty;
			if (captionImage != null)
			{
				captionImage.sprite = data.image;
				captionImage.enabled = data.image != null;
			}
		}

		public void AddOptions(List<OptionData> options)
		{
			this.options.AddRange(options);
			RefreshShownValue();
		}

		public void AddOptions(List<string> options)
		{
			foreach (string s in options)
				this.options.Add(new OptionData(s));
			RefreshShownValue();
		}

		public void AddOptions(List<Sprite> options)
		{
			foreach (Sprite s in options)
				this.options.Add(new OptionData(s));
			RefreshShownValue();
		}

		public void ClearOptions()
		{
			options.Clear();
			RefreshShownValue();
		}

		public void Show()
		{
			if (!IsActive() || !IsInteractable() || m_Dropdown != null || template == null)
				return;
			m_Dropdown = (GameObject)Instantiate(template.gameObject, template.parent, false);
			m_Dropdown.name = "Dropdown List";
			m_Dropdown.SetActive(true);
			// Shown at once (no fade).
			CanvasGroup group = m_Dropdown.GetComponent<CanvasGroup>() ?? m_Dropdown.AddComponent<CanvasGroup>();
			group.alpha = 1f;
			Toggle itemTemplate = m_Dropdown.GetComponentInChildren<Toggle>(true);
			if (itemTemplate == null)
				return;
			itemTemplate.gameObject.SetActive(false);
			RectTransform templateRect = (RectTransform)itemTemplate.transform;
			for (int i = 0; i < options.Count; i++)
			{
				// One item per option, stacked downwards.
				GameObject go = (GameObject)Instantiate(itemTemplate.gameObject, templateRect.parent, false);
				go.name = "Item " + i + ": " + options[i].text;
				go.SetActive(true);
				((RectTransform)go.transform).anchoredPosition = templateRect.anchoredPosition - new Vector2(0f, templateRect.rect.height * i);
				Text label = go.GetComponentInChildren<Text>();
				if (label != null)
					label.text = options[i].text ?? string.Empty;
				Toggle toggle = go.GetComponent<Toggle>();
				toggle.isOn = i == m_Value;
				toggle.onValueChanged.AddListener(on => OnSelectItem(toggle));
				m_Items.Add(toggle);
			}
			// The items navigate up and down among themselves.
			for (int i = 0; i < m_Items.Count; i++)
			{
				Navigation nav = new Navigation();
				nav.mode = Navigation.Mode.Explicit;
				nav.selectOnUp = i > 0 ? m_Items[i - 1] : null;
				nav.selectOnDown = i < m_Items.Count - 1 ? m_Items[i + 1] : null;
				m_Items[i].navigation = nav;
			}
			if (m_Value < m_Items.Count)
				m_Items[m_Value].Select();
		}

		void OnSelectItem(Toggle toggle)
		{
			int index = m_Items.IndexOf(toggle);
			if (index < 0)
				return;
			value = index;
			Hide();
		}

		void DestroyList()
		{
			if (m_Dropdown != null)
				Destroy(m_Dropdown);
			m_Dropdown = null;
			m_Items.Clear();
		}

		// Closes the list and selects the dropdown again.
		public void Hide()
		{
			DestroyList();
			Select();
		}

		public virtual void OnPointerClick(PointerEventData eventData) { Show(); }
		public virtual void OnSubmit(BaseEventData eventData) { Show(); }
		public virtual void OnCancel(BaseEventData eventData) { Hide(); }

		protected override void OnDisable()
		{
			DestroyList();
			base.OnDisable();
		}
	}
}
