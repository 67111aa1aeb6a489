using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps one of its panels active at a time.
/// </summary>
public class CYEUISwapper : MonoBehaviour
{
	public List<GameObject> Panels = new List<GameObject>();

	public void SetActivePanel(string panelName)
	{
		foreach (GameObject panel in Panels)
		{
			if (panel)
			{
				panel.SetActive(panel.name == panelName);
			}
		}
	}
}
