using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

//////////////////////////////////////////////
//
// CYEPremiumSummaryMessage
//
// The message that sums up what a premium account gives, shown to a free account that reaches
// for a premium thing. It sits active in the scene so that it registers, hides itself at once
// and is shown by activating its object. Its pages are leafed through with ShowNextPage and
// ShowPrevPage; the no button calls Hide.
//
//////////////////////////////////////////////
public class CYEPremiumSummaryMessage : MonoBehaviour
{
	private static CYEPremiumSummaryMessage m_Instance = null;

	public static CYEPremiumSummaryMessage Get()
	{
		return m_Instance;
	}

	public Button NoButton;
	public Button RestoreButton;
	public Button BuyButton;
	public Button NextPageButton;

	public List<GameObject> Pages = new List<GameObject>();

	private int CurrentPage = 0;

	void Awake()
	{
		m_Instance = this;
		gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}

	/// <summary>
	/// Each showing starts on the first page.
	/// </summary>
	void OnEnable()
	{
		ShowPage(0);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void ShowNextPage()
	{
		ShowPage(CurrentPage + 1);
	}

	public void ShowPrevPage()
	{
		ShowPage(CurrentPage - 1);
	}

	private void ShowPage(int page)
	{
		if (Pages.Count <= 0)
		{
			return;
		}
		CurrentPage = Mathf.Clamp(page, 0, Pages.Count - 1);
		for (int i = 0; i < Pages.Count; i++)
		{
			if (Pages[i])
			{
				Pages[i].SetActive(i == CurrentPage);
			}
		}
		if (NextPageButton)
		{
			NextPageButton.gameObject.SetActive(CurrentPage < Pages.Count - 1);
		}
	}
}
