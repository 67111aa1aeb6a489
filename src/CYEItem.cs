/*
 * A placed world item that keeps itself registered in CYEWorldController.AllItems and with the
 * tile beneath it, re-registering whenever its position changes. Awake registers the item on its
 * first activation, and OnEnable registers it again only on later re-enables, after OnDisable has
 * removed it. Awake also snaps the item's start and destination to a tile and caches whichever
 * item-specific controller shares its GameObject. Update eases StartPos toward DestPos and counts
 * unscaled time since spawn, and a debug label can be shown.
 */
using UnityEngine;

public class CYEItem : MonoBehaviour
{
	public Sprite ItemSprite;

    public Sprite ItemBigSprite;

    /// <summary>
    /// Together these flags make the first activation register only in Awake: OnEnable skips its
    /// first call, then handles each re-enable after a disable.
    /// </summary>
    bool WasAwake = false;
    bool CanAddOnEnable = false;

    public GameObject SpawnEffectPrefab;

    public GameObject DestroyEffectPrefab;

    /// <summary>
    /// Cleared on quit and on level load so that scene teardown spawns no destroy effects.
    /// </summary>
    private bool CanSpawnDestroyEffect = true;


    public string NameID = string.Empty;
    public int MaxQuantityToUsePerBattle = 3;

    [HideInInspector]
    public Vector3 StartPos = Vector3.zero;
    [HideInInspector]
    public Vector3 DestPos = Vector3.zero;
    /// <summary>
    /// The far-off initial value makes the first Update always leave and re-enter a tile.
    /// </summary>
    Vector3 LastPosition = new Vector3(-666, -666, -666);

    CYETileController MyTile;

    [HideInInspector]
    public float UnscaledTimeSinceSpawn = 0;

    [HideInInspector]
    public CYE_PLAYER OwnerPlayer = CYE_PLAYER.PLAYER1;

	public int NetID;
	
	TextMesh DebugTextMesh;
	TextMesh DebugTextMeshShadow;

    [HideInInspector]
    public CYEBoozeItemController HelperBooze;
    [HideInInspector]
    public CYELandmineItemController HelperLandmine;
    [HideInInspector]
    public CYEDummyItemController HelperDummy;
    [HideInInspector]
    public CYESmokescreenItemController HelperSmokescreen;
    [HideInInspector]
    public CYEPortalItemController HelperPortal;
    [HideInInspector]
    public CYETentItemController HelperTent;
    [HideInInspector]
    public CYEAIItemHelper AIHelper;
    [HideInInspector]
    public System.Type MyItemType;

    void Awake()
    {
        // Both positions start at the snapped tile position, so no easing happens until DestPos
        // changes.
        StartPos = DestPos = CYEWorldController.Get().SnapToEveryTile(this.gameObject.transform.position);

        #region AddingToAllItems
        if (!WasAwake && !CanAddOnEnable)
        {
	        CYEWorldController.Get().AllItems.Add(this);

	        OnTileEnter();
        }
        WasAwake = true;
        #endregion

        if (CYEMainConfig.Get().DebugSettings.ShowItemDebugText && CYENetArmyController.Get())
        {
            GameObject debugGameObject = new GameObject("DebugText");
            debugGameObject.transform.parent = transform;
            debugGameObject.transform.localPosition = new Vector3(-0.5f, -0.15f, 0);
            debugGameObject.transform.localScale = Vector3.one * 0.1f;
            DebugTextMesh = debugGameObject.AddComponent<TextMesh>();
            DebugTextMesh.fontStyle = FontStyle.Bold;
            DebugTextMesh.text = "DebugText";

            // Instantiating the label copies its TextMesh and style; the copy is offset, turned
            // black and sorted behind to act as a shadow.
            GameObject shadowGameObject = Instantiate(debugGameObject);
            shadowGameObject.transform.parent = transform;
            shadowGameObject.transform.localPosition = debugGameObject.transform.localPosition + new Vector3(0.015f, -0.015f, 0);
            shadowGameObject.transform.localScale = debugGameObject.transform.localScale;
            DebugTextMeshShadow = shadowGameObject.GetComponent<TextMesh>();
            DebugTextMeshShadow.color = Color.black;
            DebugTextMeshShadow.GetComponent<MeshRenderer>().sortingOrder = -1;
        }


        // If several item controllers are present, MyItemType ends as the last one found in this
        // order, so a tent controller wins.
        HelperBooze = GetComponent<CYEBoozeItemController>();
        if (HelperBooze != null) MyItemType = typeof(CYEBoozeItemController);

        HelperLandmine = GetComponent<CYELandmineItemController>();
        if (HelperLandmine != null) MyItemType = typeof(CYELandmineItemController);

        HelperDummy = GetComponent<CYEDummyItemController>();
        if (HelperDummy != null) MyItemType = typeof(CYEDummyItemController);

        HelperSmokescreen = GetComponent<CYESmokescreenItemController>();
        if (HelperSmokescreen != null) MyItemType = typeof(CYESmokescreenItemController);

        HelperPortal = GetComponent<CYEPortalItemController>();
        if (HelperPortal != null) MyItemType = typeof(CYEPortalItemController);

        HelperTent = GetComponent<CYETentItemController>();
        if (HelperTent != null) MyItemType = typeof(CYETentItemController);

        AIHelper = GetComponent<CYEAIItemHelper>();
    }

    void OnEnable()
    {
        #region AddingToAllItems
        if (CanAddOnEnable)
        {
	        CYEWorldController.Get().AllItems.Add(this);

	        OnTileEnter();
        }
        CanAddOnEnable = true;
        #endregion

        if (SpawnEffectPrefab)
        {
            Instantiate(SpawnEffectPrefab, transform.position, Quaternion.identity);
        }
    }

    void OnDisable()
    {
        #region RemoveFromAllItems

        // Checked because the world controller may already be gone when items are disabled during
        // teardown.
        if (CYEWorldController.Get())
        {
            CYEWorldController.Get().AllItems.Remove(this);

            OnTileExit();
        }
        #endregion
    }

    private void OnTileEnter()
    {
        MyTile = CYEWorldController.Get().GetTileControllerAt(transform.position);

        if (MyTile)
        {
            MyTile.OnItemEnter(this);
        }
        else
        {
            // MyTile stays null here, so the next OnTileExit does nothing.
            Debug.LogError("No tile under item ! " + transform.position);
        }
    }

    private void OnTileExit()
    {
        if (MyTile)
        {
            MyTile.OnItemExit(this);
        }
    }

    void OnApplicationQuit()
    {
        CanSpawnDestroyEffect = false;
    }

    void OnLevelWasLoaded(int level)
    {
        CanSpawnDestroyEffect = false;
    }

    void OnDestroy()
    {
        // Items destroyed before Awake, during quit or level load, or within the world's first 3
        // seconds spawn no destroy effect.
        if (WasAwake && CanSpawnDestroyEffect && CYEWorldController.Get() && (CYEWorldController.Get().TimeSinceAwake > 3f) && DestroyEffectPrefab)
        {
            GameObject tmpEffect = Instantiate(DestroyEffectPrefab, transform.position, Quaternion.identity);
            tmpEffect.transform.parent = CYEWorldController.Get().transform;
        }
    }

    void Update()
    {
        // Any move releases the old tile before claiming the new one, keeping the tile's item list
        // current.
        if (LastPosition != this.transform.position)
        {
            OnTileExit();
            OnTileEnter();
            LastPosition = this.transform.position;
        }
        

        #region Move
        if (StartPos != DestPos)
		{
			// Each frame covers 5·deltaTime of the remaining gap; at deltaTime 0.02 that is 10%.
			// StartPos is not applied to the transform here.
			StartPos = Vector3.Lerp(StartPos, DestPos, Time.deltaTime * 5f); // Speed of moving
        }
        #endregion

        // Uses unscaled time so the value keeps growing while the game is paused.
        UnscaledTimeSinceSpawn += Time.unscaledDeltaTime;

        #region DebugTextMesh
        if (DebugTextMesh)
		{
			string tmpDebugText = string.Empty;

            // The label shows the item's NetID and, for a dummy linked to a squad, that squad's
            // NetID.
            tmpDebugText += "I: " + NetID;

            CYEDummyItemController DummyController = GetComponent<CYEDummyItemController>();
            if (DummyController && DummyController.MySquad)
			{
				tmpDebugText += "\nS: " + DummyController.MySquad.NetID;
			}

			DebugTextMesh.text = tmpDebugText;
			DebugTextMeshShadow.text = tmpDebugText;
		}
        #endregion
    }
}
