using UnityEngine;

/// <summary>
/// Item input, active while a slot of the owner's item bar is selected: a click on a board tile
/// (press and release on the same tile, not over the UI) places the item there. Right click or
/// escape drops the selection. This base form reads the mouse; the pad and touch forms override
/// ReadPointer.
/// </summary>
public class CYEInputModeItems : CYEInputModeBoardClick
{
	protected CYEItemsController MyItemsController;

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
	/// Places the selected item on the clicked tile.
	/// </summary>
	protected override void OnTileClicked(CYETileController tile, Vector3 worldPosition)
	{
		CYEItemsController items = GetItemsController();
		if (items && !items.TryUseSelectedItemAt(worldPosition))
		{
			tile.NotifyIsUnachievable();
		}
	}

	/// <summary>
	/// Drops a press in progress and the selected item.
	/// </summary>
	public override void CancelDrag()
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
