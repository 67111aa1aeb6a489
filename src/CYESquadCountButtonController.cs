using UnityEngine;
using UnityEngine.EventSystems;

//////////////////////////////////////////////
//
// CYESquadCountButtonController
//
// One count button of the menu that opens at the end of a drag: it offers SquadCountToSent
// people of the attached squad. The pointer (or the pad, through OnDown/OnUp) marks it hovered
// and pressed; a click sends that many along the attached drag.
//
//////////////////////////////////////////////
public class CYESquadCountButtonController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
	public Color DefaultTextColor = Color.white;

	[HideInInspector]
	public CYESquadController AttachedSquad;
	[HideInInspector]
	public CYEInputModeGame.DragEntry AttachedDragEntry;
	[HideInInspector]
	public CYEInputModeGame InputMode;
	[HideInInspector]
	public float SquadCountToSent;

	[HideInInspector]
	public bool isHover = false;
	[HideInInspector]
	public bool isDown = false;

	public void OnPointerEnter(PointerEventData eventData)
	{
		isHover = true;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		isHover = false;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		OnDown();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		OnUp();
	}

	public void OnDown()
	{
		isDown = true;
	}

	public void OnUp()
	{
		isDown = false;
	}

	/// <summary>
	/// Drops the pressed state without a release (another button is about to be picked).
	/// </summary>
	public void ResetOnDown()
	{
		isDown = false;
	}

	/// <summary>
	/// Sends SquadCountToSent people along the attached drag and closes the menu.
	/// </summary>
	public void OnClick()
	{
		if (InputMode != null && AttachedDragEntry != null)
		{
			InputMode.ReleaseSquadMove(SquadCountToSent, AttachedDragEntry);
		}
		DestroyAllSquadCountButtons();
	}

	/// <summary>
	/// Destroys this button and every count button beside it under the same parent; the parent
	/// (the drag's button container) stays.
	/// </summary>
	public void DestroyAllSquadCountButtons()
	{
		if (!transform.parent)
		{
			Destroy(gameObject);
			return;
		}
		foreach (Transform child in transform.parent)
		{
			if (child.GetComponent<CYESquadCountButtonController>())
			{
				Destroy(child.gameObject);
			}
		}
	}
}
