/*
 * A UI inventory slot that shows one item's name, image and count, and lets the player select that
 * item in its owning CYEItemsController. The three serializable classes above only hold item,
 * quantity and free-item settings for configuring slots. Ini resets the placement flags and then
 * sets them according to which item-controller component the prefab carries. SetCount stores the
 * real stock, while SetVisibleCount only changes the displayed number and the resting opacity.
 * Each frame, Update recomputes whether the button is interactable, its opacity or blink, whether
 * clicks are accepted, whether the setup-phase handler is enabled, and whether the slot circle is
 * shown. OnClick then uses CanBeClicked and AvailableCount, as left by Update, to toggle the
 * selection.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CYEItemInfoData
{
    public GameObject ItemPrefab;

    public string NameID;

    public CYEMyItemState State;

    [HideInInspector]
    public bool IsItemFromSave;
}

[System.Serializable]
public class CYEAvailableItemInfoData
{
    public GameObject ItemPrefab;

    [HideInInspector]
    public int BeginQuantity;

    public int MaxQuantity = 99;
}

[System.Serializable]
public class CYEFreeItemInfoData
{
    public GameObject ItemPrefab;

    public int QuantityToAdd;
}

public class CYEInventoryItemController : MonoBehaviour
{
    [HideInInspector]
    public bool OnlyOnMyTiles = false;

    [HideInInspector]
    public bool OnlyOnMyTilesOrSquad = false;

    [HideInInspector]
    public bool OnlyOnMySquad = false;

    [HideInInspector]
    public bool OnlyForBuildings = false;

    [HideInInspector]
    public string BuildingsType;

    [HideInInspector]
    public int AvailableCount;

    [HideInInspector]
    public int MaxAvailableCount;

    /// <summary>
    /// Recomputed every Update; OnClick clears the selection instead of selecting this slot while
    /// it is false.
    /// </summary>
    private bool CanBeClicked = false;

    /// <summary>
    /// Kept in [0,1) by Update and used as the phase of the blink shown while this slot is
    /// selected.
    /// </summary>
    private float BlinkingSelectionTimer = 0;

    [HideInInspector]
    public GameObject ItemPrefab;

    private Button MyButton;

    [HideInInspector]
    public Image ItemImageElement;

    private Text ItemNameTextElement;

    private Text ItemCountTextElement;

    private Text ItemAllCountTextElement;

    public GameObject UISlotCircle;

    public GameObject PadButtonImageContainer;

    public Image PadButtonImage;

    private CYESetupPhaseButtonsController MySetupPhaseButtonsController;

    private CYEGraphicIgnoreRaycast MyGraphicIgnoreRaycast;

    [HideInInspector]
    public CYEItemsController MyItemsController;

    [HideInInspector]
    public bool CanBePlacedOnExist = true;

    [HideInInspector]
    public bool CanBePlacedOnTile = true;

    [HideInInspector]
    public bool CanBePlacedOnResources = true;

    [HideInInspector]
    public bool CanBePlacedOnBuilding = true;

    [HideInInspector]
    public bool CanBePlacedOnSquad = true;

    [HideInInspector]
    public bool CanBePlacedOnMySquad = true;

    /// <summary>
    /// Set by SetVisibleCount to 1 for a positive shown count and to 0.5 for zero; used as the
    /// opacity of an interactable slot that is not selected.
    /// </summary>
    private float DefaultOpacity = 1f;

    void Awake()
    {
        // Inactive children are included, and text elements are matched by exact object name; if
        // two share a name, the last one found wins.
        Text[] Childs = GetComponentsInChildren<Text>(true);
        foreach(Text ch in Childs)
        {
            if (ch.name.Equals("ItemName"))
                ItemNameTextElement = ch;
            else if (ch.name.Equals("ItemCount"))
                ItemCountTextElement = ch;
            else if (ch.name.Equals("ItemAllCount"))
                ItemAllCountTextElement = ch;
        }

        if (ItemCountTextElement)
            ItemCountTextElement.text = string.Empty;

        // Requires a direct child named ItemImage that carries an Image.
        ItemImageElement = transform.Find("ItemImage").GetComponent<Image>();

        // ItemNameTextElement is dereferenced without a check here, so an ItemName text child is
        // required.
        SetName(ItemNameTextElement.text);

        SetCount(0);

        // Cleared so the slot counts as unowned, and IsSelected stays false, until
        // SetItemsController assigns an owner.
        MyItemsController = null;

        MySetupPhaseButtonsController = GetComponent<CYESetupPhaseButtonsController>();

        // UISlotCircle is used without a null check, so it must be assigned; Update shows it again
        // when the setup rules allow.
        if (UISlotCircle.GetActive())
            UISlotCircle.SetActive(false);

        if (PadButtonImageContainer)
        {
            if (PadButtonImageContainer.GetActive())
            {
                PadButtonImageContainer.SetActive(false);
            }
        }

        MyButton = GetComponent<Button>();
    }

    public void SetItemsController(CYEItemsController newItemsController)
    {
        MyItemsController = newItemsController;
    }

    /// <summary>
    /// A slot without an items controller is never selected.
    /// </summary>
    public bool IsSelected()
    {
        return (MyItemsController && MyItemsController.CurrentSelectedItem == this);
    }

    void Start()
    {
        if (MyItemsController)
        {
            // Owner-specific gamepad binding happens only when SetItemsController was called
            // before Start runs.
            CYEGamePadInputUIObject[] MyGamePadInputUIObjects = GetComponentsInChildren<CYEGamePadInputUIObject>(true);
            foreach (CYEGamePadInputUIObject tmpUIObject in MyGamePadInputUIObjects)
            {
                tmpUIObject.OnlyForPlayer = MyItemsController.OwnerPlayer;
            }
        }
    }

    void Update()
    {
        // Only in local versus-human play, and only when the owner's army has an input controller,
        // is the CYEGraphicIgnoreRaycast component added or removed to follow whether that
        // controller is a CYEPadController.
        if(CYEGameStateController.LocalMultiplayerState == CYEGameStateController.LocalMultiplayerStates.VersusHuman && MyItemsController && CYEWorldController.Get().GetHumanArmyController(MyItemsController.OwnerPlayer) && CYEWorldController.Get().GetHumanArmyController(MyItemsController.OwnerPlayer).InputController)
        {
            if (CYEWorldController.Get().GetHumanArmyController(MyItemsController.OwnerPlayer).InputController.GetType() == typeof(CYEPadController))
            {
                if (!MyGraphicIgnoreRaycast)
                    MyGraphicIgnoreRaycast = gameObject.AddComponent<CYEGraphicIgnoreRaycast>();
            }
            else
            {
                if (MyGraphicIgnoreRaycast)
                {
                    DestroyImmediate(MyGraphicIgnoreRaycast);
                    // The field is cleared so that a later switch back to the pad adds a new
                    // component.
                    MyGraphicIgnoreRaycast = null;
                }
            }
        }

        if(MyButton)
        {
            // A slot is interactable when it has stock, or at any time while the setup panel is
            // open; during setup it is still forced off on the other player's turn.
            bool NewInteractableState = (AvailableCount > 0 || (CYEMainSetupPhaseController.Get() && (CYEMainSetupPhaseController.Get().SetupPhasePanel.GetActive() == true)));
            if (CYEMainSetupPhaseController.Get() && CYEMainSetupPhaseController.Get().SetupPhasePanel.GetActive() && MyItemsController && (CYEMainSetupPhaseController.Get().CurrentPlayer != MyItemsController.OwnerPlayer)) NewInteractableState = false;

            MyButton.interactable = NewInteractableState;
        }

        BlinkingSelectionTimer += Time.deltaTime * 2f;
        // Advancing 2 per second and wrapping keeps the value in [0,1): for example, 0.9 plus 0.2
        // becomes 0.1, so one blink takes half a second.
        if (BlinkingSelectionTimer > 1f) BlinkingSelectionTimer -= 1f;

        if (MyButton && !MyButton.interactable)
        {
            SetOpacity(0.5f);
        }
        else
        {
            if (IsSelected())
            {
                // make it blinking!
                float val = 0.5f + 0.5f * Mathf.Cos((BlinkingSelectionTimer * 2 * Mathf.PI));
                // The cosine term maps the timer to [0,1] and this line maps that to an opacity in
                // [0.5,1]: timer 0 gives 1, timer 0.5 gives 0.5.
                SetOpacity(val * 0.5f + 0.5f);
            }
            else
            {
                SetOpacity(DefaultOpacity);
            }
        }

        // Clicks are accepted only while time is running and the victory-screen countdown is
        // either not started (<= 0) or finished (>= its total).
        CanBeClicked = ((Time.timeScale > 0f) && (!CYEIngameUI.Get() || (CYEIngameUI.Get().CurrentTimeToShowVictoryScreen <= 0f) || (CYEIngameUI.Get().CurrentTimeToShowVictoryScreen >= CYEIngameUI.Get().TimeToShowVictoryScreen)));

        // A stocked slot whose parent has no CYEItemsController cannot be clicked;
        // transform.parent must exist.
        if (!transform.parent.gameObject.GetComponent<CYEItemsController>() && AvailableCount > 0)
            CanBeClicked = false;

        if (MySetupPhaseButtonsController)
        {
            // The setup-phase click handler is enabled only while the setup panel is open.
            if (!CYEMainSetupPhaseController.Get() || !CYEMainSetupPhaseController.Get().SetupPhasePanel.GetActive())
            {
                if (MySetupPhaseButtonsController.enabled)
                {
                    MySetupPhaseButtonsController.enabled = false;
                }
            }
            else if (CYEMainSetupPhaseController.Get() && CYEMainSetupPhaseController.Get().SetupPhasePanel.GetActive() && !MySetupPhaseButtonsController.enabled)
            {
                MySetupPhaseButtonsController.enabled = true;
            }
        }

        if(MyItemsController)
        {
            // The circle stays hidden without a setup controller, on the other player's turn, or
            // once the game has started; during the owner's setup turn it is also hidden while
            // that player's total item count is at most the bar's MaxItemsInBar.
            bool NeedToDisable = ((CYEMainSetupPhaseController.Get() == null) || (CYEMainSetupPhaseController.Get().CurrentPlayer != MyItemsController.OwnerPlayer) || CYEMainSetupPhaseController.Get().IsGameStarted);
            if (!NeedToDisable && CYEMainSetupPhaseController.Get() && !CYEMainSetupPhaseController.Get().IsGameStarted)
            {
                if ((CYEMainSetupPhaseController.Get().CurrentPlayer == CYE_PLAYER.PLAYER1) && (CYEMainSetupPhaseController.Get().TotalItemsCountForPlayer1 <= CYEIngameUI.Get().ItemsControllerForPlayer1.MaxItemsInBar))
                {
                    NeedToDisable = true;
                } else if ((CYEMainSetupPhaseController.Get().CurrentPlayer == CYE_PLAYER.PLAYER2) && (CYEMainSetupPhaseController.Get().TotalItemsCountForPlayer2 <= CYEIngameUI.Get().ItemsControllerForPlayer2.MaxItemsInBar))
                {
                    NeedToDisable = true;
                }
            }

            if (NeedToDisable)
            {
                if (UISlotCircle && UISlotCircle.GetActive())
                    UISlotCircle.SetActive(false);
            }
            else
            {
                if (!NeedToDisable && UISlotCircle && !UISlotCircle.GetActive())
                    UISlotCircle.SetActive(true);
            }

            // Before the game starts, this overrides the interactable state set earlier in this
            // frame, but the opacity check above has already used that earlier value.
            if (MyButton && CYEMainSetupPhaseController.Get() && !CYEMainSetupPhaseController.Get().IsGameStarted && NeedToDisable)
            {
                MyButton.interactable = false;
            }
        }
    }

    public void OnClick()
    {
        // While the setup panel is open, clicks go only to the setup-phase handler and never
        // change the selection.
        if (CYEMainSetupPhaseController.Get() && CYEMainSetupPhaseController.Get().SetupPhasePanel.GetActive())
        {
            if (MySetupPhaseButtonsController)
            {
                MySetupPhaseButtonsController.OnUISlotClick();
            }
        }
        else if(MyItemsController)
        {
            if (!CanBeClicked || (AvailableCount <= 0))
            {
                // The selection is cleared whichever slot holds it, and input mode is left.
                if (MyItemsController.CurrentSelectedItem)
                {
	                MyItemsController.CurrentSelectedItem = null;
	                MyItemsController.DisableInputMode();
                }
                return;
            }

            // When selection moves from another slot, both slots show their real AvailableCount
            // again.
            if (MyItemsController.CurrentSelectedItem && (MyItemsController.CurrentSelectedItem != this))
            {
                SetVisibleCount(AvailableCount);
                MyItemsController.CurrentSelectedItem.SetVisibleCount(MyItemsController.CurrentSelectedItem.AvailableCount);
            }

            // Clicking the slot that is already selected deselects it.
            if (MyItemsController.CurrentSelectedItem == this)
            {
                MyItemsController.CurrentSelectedItem = null;

                SetVisibleCount(AvailableCount);

                MyItemsController.DisableInputMode();
            }
            else
            {
                MyItemsController.CurrentSelectedItem = this;

                MyItemsController.EnableInputMode();
            }
        }
    }

    public void Ini(GameObject newItemPrefab, Sprite newItemSprite, int new_count)
    {
        // Flags are reset first so the rules of a previously shown prefab do not carry over;
        // ItemPrefab, the sprite and the counts are not reset.
        ResetIniData();

        if (newItemPrefab)
        {
            ItemPrefab = newItemPrefab;

            // An explicit sprite takes precedence over the prefab's CYEItem.ItemSprite; with
            // neither, the current sprite is left as it is.
            if (newItemSprite)
            {
                SetItemSprite(newItemSprite);
            }
            else if (newItemPrefab.GetComponent<CYEItem>())
            {
                SetItemSprite(newItemPrefab.GetComponent<CYEItem>().ItemSprite);
            }

            // set name of item
            SetName(newItemPrefab.name);

            // set properties

            if (ItemPrefab.GetComponent<CYEBoozeItemController>())
            {
                OnlyOnMySquad = true;
                CanBePlacedOnExist = false;
            }
            else if (ItemPrefab.GetComponent<CYETentItemController>())
            {
                CanBePlacedOnResources = false;
                OnlyForBuildings = false;
                CanBePlacedOnBuilding = false;
                CanBePlacedOnTile = true;
                OnlyOnMyTiles = true;
            }
            else if (ItemPrefab.GetComponent<CYEDummyItemController>())
            {
                CYEDummyItemController tmpDummyItemController = ItemPrefab.GetComponent<CYEDummyItemController>();

                OnlyForBuildings = false;
                CanBePlacedOnBuilding = true;
                CanBePlacedOnTile = true;
                CanBePlacedOnSquad = tmpDummyItemController ? tmpDummyItemController.CanBePlacedOnSquads : false;
                CanBePlacedOnMySquad = false;
                OnlyOnMyTiles = false;
            }
            else if (ItemPrefab.GetComponent<CYESmokescreenItemController>())
            {
                CanBePlacedOnExist = false;
                OnlyOnMyTiles = true;
                OnlyOnMyTilesOrSquad = true;
            }
            else if (ItemPrefab.GetComponent<CYELandmineItemController>())
            {
                CanBePlacedOnExist = false;
                OnlyOnMyTiles = true;
            }
            else if (ItemPrefab.GetComponent<CYEPortalItemController>())
            {
                CanBePlacedOnExist = false;
                CanBePlacedOnBuilding = false;
            }
        }

        // The count is set even when newItemPrefab is null; ItemPrefab then keeps its previous
        // value.
        SetCount(new_count);
    }

    public void SetName(string new_name)
    {
        if(ItemNameTextElement)
        {
            ItemNameTextElement.text = new_name;
        }
    }

    public void SetCount(int new_count)
    {
        // Stock is limited to 0..999, so 1200 becomes 999 and -3 becomes 0.
        AvailableCount = Mathf.Clamp(new_count, 0, 999);
        SetVisibleCount(AvailableCount);
    }

    void SetOpacity(float value)
    {
        if (ItemCountTextElement)
        {
            ItemCountTextElement.color = new Color(1f, 1f, 1f, value);
        }

        if (ItemImageElement)
        {
            ItemImageElement.color = new Color(1f, 1f, 1f, value);
        }
    }

    /// <summary>
    /// Can display a number different from AvailableCount without changing it; zero shows "0" and
    /// sets the resting opacity to half.
    /// </summary>
    public void SetVisibleCount(int new_vis_count)
    {
        new_vis_count = Mathf.Clamp(new_vis_count, 0, 999);

        if(new_vis_count>0)
        {
            if (ItemCountTextElement)
            {
                ItemCountTextElement.text = new_vis_count.ToString();
            }

            DefaultOpacity = 1f;
        }
        else
        {
            if (ItemCountTextElement)
            {
                ItemCountTextElement.text = "0";
            }

            DefaultOpacity = 0.5f;
        }
    }

    public void SetVisibleAllCount(int new_vis_all_count)
    {
        new_vis_all_count = Mathf.Clamp(new_vis_all_count, 0, 999);

        // The value is dropped when the text element is inactive or disabled.
        if (ItemAllCountTextElement && ItemAllCountTextElement.isActiveAndEnabled)
        {
            ItemAllCountTextElement.text = "Have  " + new_vis_all_count.ToString();
        }
    }

    public string GetItemType()
    {
        // Returns the prefab's CYEItem.NameID, or an empty string when there is no prefab or no
        // CYEItem.
        if (ItemPrefab)
        {
            CYEItem tmpItem = ItemPrefab.GetComponent<CYEItem>();
            if (tmpItem)
            {
                return tmpItem.NameID;
            }
        }

        return string.Empty;
    }

    public string GetItemName()
    {
        // Returns the label text, which Ini sets to the prefab's object name.
        if (!ItemNameTextElement)
            return string.Empty;

        return ItemNameTextElement.text;
    }

    public void SetItemSprite(Sprite sprite)
    {
        if (ItemImageElement)
        {
            ItemImageElement.sprite = sprite;
            ItemImageElement.SetNativeSize();
        }

        // Unlike the lines above, this dereferences ItemImageElement unchecked; the image object
        // is hidden whenever the sprite is null.
        ItemImageElement.gameObject.SetActive(sprite != null);
    }

    public Sprite GetItemSprite()
    {
        if (ItemImageElement)
        {
            return ItemImageElement.sprite;
        }

        return null;
    }

    public Sprite GetItemBigSprite()
    {
        if (ItemPrefab)
        {
            CYEItem tmpItem = ItemPrefab.GetComponent<CYEItem>();
            if (tmpItem)
            {
                return tmpItem.ItemBigSprite;
            }
        }
        return null;
    }

    /// <summary>
    /// Restores the placement flags that Ini relies on to their permissive defaults and clears
    /// BuildingsType.
    /// </summary>
    private void ResetIniData()
    {
        CanBePlacedOnExist = true;
        CanBePlacedOnTile = true;
        OnlyOnMyTiles = false;
        OnlyOnMyTilesOrSquad = false;
        OnlyOnMySquad = false;
        CanBePlacedOnResources = true;
        CanBePlacedOnBuilding = true;
        CanBePlacedOnSquad = true;
        CanBePlacedOnMySquad = true;
        OnlyForBuildings = false;
        BuildingsType = null;
    }
}
