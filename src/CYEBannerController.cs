/*
 * Shows or hides the renderers under VisualPartsObject by toggling their enabled flag, and does
 * nothing while that object is unassigned.
 */
using UnityEngine;

public class CYEBannerController : MonoBehaviour
{
	public GameObject VisualPartsObject;
	public GameObject SymbolObject;

	public void SetVisible ( bool visible )
	{
		if ( VisualPartsObject )
		{
			foreach ( Renderer renderer in VisualPartsObject.GetComponentsInChildren<Renderer>() )
			{
				renderer.enabled = visible;
			}
		}
	}
}
