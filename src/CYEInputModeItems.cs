using UnityEngine;

/// <summary>
/// Item input, active while a slot of the owner's item bar is selected: a click on a board tile
/// (press and release on the same tile, not over the UI) places the item there. Right click or
/// escape drops the selection. This base form reads the mouse; the pad and touch forms override
/// ReadPointer.
/// </summary>
public class CYEInputModeItems : ELVONEXInputMode
{
	protected CYEItemsController MyItemsController;

	protected bool IsPointerPressed = false;
	protected int PressedPointerID = -1;
	protected CYETileController PressedTile;

	public CYEInputModeItems(CYEINPUTMODE mode, CYEInputController inputController) : base(mode, inputController)
	{
	}

	/// <summary>
	/// The bar is looked up again because the owning player may have changed.
	/// </summary>
	public override void UpdatePlayer()
	{
		base.UpdatePlayer();
		MyItemsController = null;
	}

	protected CYEItemsController GetItemsController()
	{
		if (!MyItemsController && CYEIngameUI.Get() && InputController)
		{
			MyItemsController = CYEIngameUI.Get().GetItemsControllerForPlayer(InputController.OwningPlayer);
		}
		return MyItemsController;
	}

	public override void OnExit()
	{
		base.OnExit();
		IsPointerPressed = false;
		PressedTile = null;
	}

	public override void Update()
	{
		base.Update();

		if (!CYEWorldController.Get())
		{
			return;
		}

		CYEItemsController items = GetItemsController();
		if (!items || !items.CurrentSelectedItem)
		{
			// Nothing selected any more: back to game input.
			InputController.EnterMode(CYEINPUTMODE.GAME);
			return;
		}

		// The base mode leaves escape alone while an item is selected; here it drops the item.
		if (!CYEInputController.WasEscape && Input.GetKeyDown(KeyCode.Escape))
		{
			CYEInputController.WasEscape = true;
			CancelDrag();
			return;
		}

		if (Time.timeScale <= 0f || CYEWorldController.Get().FinishedGame)
		{
			IsPointerPressed = false;
			return;
		}

		ReadPointer();
	}

	/// <summary>
	/// Mouse: left button places, right button cancels.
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

		CYEItemsController items = GetItemsController();
		if (items && !items.TryUseSelectedItemAt(worldPosition))
		{
			tile.NotifyIsUnachievable();
		}
	}

	/// <summary>
	/// Drops a press in progress and the selected item.
	/// </summary>
	public void CancelDrag()
	{
		IsPointerPressed = false;
		PressedTile = null;

		CYEItemsController items = GetItemsController();
		if (items && items.CurrentSelectedItem)
		{
			items.ClearSelection();
		}
	}
}
