using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A campaign button of the main menu: a click opens the campaign's story map.
/// </summary>
public class CYECampaignButton : MonoBehaviour
{
	[HideInInspector]
	public string CampaignMapName = string.Empty;

	void Start()
	{
		Button button = GetComponent<Button>();
		if (button)
		{
			button.onClick.AddListener(OnClick);
		}
	}

	public void OnClick()
	{
		CYEMainMenuUI.Get().OnCampaignClick(CampaignMapName);
	}
}
