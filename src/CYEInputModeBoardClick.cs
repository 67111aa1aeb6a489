using UnityEngine;

/// <summary>
/// Base of the input modes that act on a click on a board tile: a press and release on the same
/// tile, not over the UI. This form reads the mouse; the pad and touch forms override ReadPointer.
/// </summary>
public abstract class CYEInputModeBoardClick : ELVONEXInputMode
{
	protected bool IsPointerPressed = false;
	protected int PressedPointerID = -1;
	protected CYETileController PressedTile;

	protected CYEInputModeBoardClick(CYEINPUTMODE mode, CYEInputController inputController) : base(mode, inputController)
	{
	}

	public override void OnExit()
	{
		base.OnExit();
		IsPointerPressed = false;
		PressedTile = null;
	}

	/// <summary>
	/// The tile clicked, and the world point of the release.
	/// </summary>
	protected abstract void OnTileClicked(CYETileController tile, Vector3 worldPosition);

	/// <summary>
	/// Drops a press in progress and the mode's selection.
	/// </summary>
	public abstract void CancelDrag();

	/// <summary>
	/// Mouse: left button clicks, right button cancels.
	/// </summary>
	protected virtual void ReadPointer()
	{
		if (Input.GetMouseButtonDown(1))
		{
			CancelDrag();
			return;
		}

		if (Input.GetMouseButtonDown(0))
		{
			OnPointerDown(Input.mousePosition, -1);
		}

		if (Input.GetMouseButtonUp(0))
		{
			OnPointerUp(Input.mousePosition, -1);
		}
	}

	/// <summary>
	/// Touches: the first finger down is followed until it lifts.
	/// </summary>
	protected void ReadTouches()
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			switch (touch.phase)
			{
				case TouchPhase.Began:
					if (!IsPointerPressed)
					{
						OnPointerDown(touch.position, touch.fingerId);
					}
					break;
				case TouchPhase.Ended:
					OnPointerUp(touch.position, touch.fingerId);
					break;
				case TouchPhase.Canceled:
					if (touch.fingerId == PressedPointerID)
					{
						IsPointerPressed = false;
					}
					break;
			}
		}
	}

	protected bool IsPointerOverUI(int pointerID)
	{
		return OwnerController.GlobalEventSystem && OwnerController.GlobalEventSystem.IsPointerOverGameObject(pointerID);
	}

	protected void OnPointerDown(Vector3 screenPosition, int pointerID)
	{
		if (IsPointerOverUI(pointerID))
		{
			return;
		}

		PressedTile = CYEWorldController.Get().GetTileControllerAt(Camera.main.ScreenToWorldPoint(screenPosition));
		IsPointerPressed = PressedTile != null;
		PressedPointerID = pointerID;
	}

	protected void OnPointerUp(Vector3 screenPosition, int pointerID)
	{
		if (!IsPointerPressed || pointerID != PressedPointerID)
		{
			return;
		}
		IsPointerPressed = false;

		Vector3 worldPosition = Camera.main.ScreenToWorldPoint(screenPosition);
		CYETileController tile = CYEWorldController.Get().GetTileControllerAt(worldPosition);
		if (!tile || tile != PressedTile)
		{
			return;
		}

		OnTileClicked(tile, worldPosition);
	}
}
