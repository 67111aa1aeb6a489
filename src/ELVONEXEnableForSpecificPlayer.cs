/*
 * Shows its renderers only when the player who owns the tile it stands on equals EnableForPlayer.
 * Start finds that tile and calls SetPlayer, which toggles the renderers of this object and its
 * children and updates a CYESpriteSorter whenever a renderer turns visible.
 */
using UnityEngine;

public class ELVONEXEnableForSpecificPlayer : MonoBehaviour
{
    CYESpriteSorter MySorter;

    /// <summary>
    /// The last player passed to SetPlayer.
    /// </summary>
    [HideInInspector]
    public CYE_PLAYER Player = CYE_PLAYER.NONE;
    public CYE_PLAYER EnableForPlayer = CYE_PLAYER.NONE;

    // Use this for initialization
    void Awake()
    {
        MySorter = GetComponent<CYESpriteSorter>();
    }

    void Start()
    {
        // The tile is found in this order: the sorter's tile, the tile at this position, then the
        // tile under the parent of the nearest ancestor named "Visual" (or that ancestor as a root).
        CYETileController tileController = null;
        if (!tileController && MySorter)
            tileController = MySorter.TileUnder;

        if(!tileController)
            tileController = CYEWorldController.Get().GetTileControllerAt(transform.position);

        if (!tileController)
        {
            var pos = transform.position;

            Transform ancestor = transform.parent;
            while (ancestor)
            {
                if (ancestor.name.Contains("Visual"))
                {
                    pos = (ancestor.parent ? ancestor.parent : ancestor).position;
                    break;
                }
                ancestor = ancestor.parent;
            }

            tileController = CYEWorldController.Get().GetTileControllerAt(pos);
        }

        // When no tile is found, the renderers keep their current state.
        if (tileController)
        {
            SetPlayer(tileController.Player);
        }
    }

    /// <summary>
    /// Public, so that a change of ownership can reapply visibility. The sorters update only when a
    /// renderer goes from hidden to visible.
    /// </summary>
    public void SetPlayer(CYE_PLAYER Player)
    {
        this.Player = Player;

        if (GetComponent<Renderer>())
        {
            bool wasVisible = GetComponent<Renderer>().enabled;

            GetComponent<Renderer>().enabled = Player == EnableForPlayer;

            if(!wasVisible && GetComponent<Renderer>().enabled)
            if (MySorter)
            {
                MySorter.UpdateSorter();
            }
        }

        // GetComponentsInChildren also returns this GameObject's own renderer. The second pass
        // sees it already enabled and does not update its sorter again.
        Renderer[] subrenderers = GetComponentsInChildren<Renderer>();

        foreach(var item in subrenderers)
        {
            bool wasVisible = item.enabled;

            item.enabled = Player == EnableForPlayer;
            if(!wasVisible && item.enabled)
            {
                CYESpriteSorter spriteSorter = item.GetComponent<CYESpriteSorter>();

                if (spriteSorter)
                {
                    spriteSorter.UpdateSorter();
                }
            }
        }
    }
}
