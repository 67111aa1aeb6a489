using UnityEngine;

//////////////////////////////////////////////
//
// CYESpriteSorter
//
// Draws lower sprites in front of higher ones: the renderer's sorting order follows the
// object's y plus AddZToSorting (a negative value brings it forward). It also remembers the
// tile under the object.
//
//////////////////////////////////////////////
public class CYESpriteSorter : MonoBehaviour
{
	/// <summary>
	/// Sorting orders per world unit of y.
	/// </summary>
	public float SortingPrecision = 100f;

	public float AddZToSorting = 0f;

	[HideInInspector]
	public CYETileController TileUnder;

	Renderer MyRenderer;
	Vector3 LastSortedPosition;
	float LastAddZ;
	bool WasSorted = false;

	void Awake()
	{
		MyRenderer = GetComponent<Renderer>();
	}

	void Start()
	{
		UpdateSorter();
	}

	void LateUpdate()
	{
		if(!WasSorted || transform.position != LastSortedPosition || AddZToSorting != LastAddZ)
			UpdateSorter();
	}

	public void UpdateSorter()
	{
		LastSortedPosition = transform.position;
		LastAddZ = AddZToSorting;
		WasSorted = true;

		if(CYEWorldController.Get())
			TileUnder = CYEWorldController.Get().GetTileControllerAt(transform.position);

		if(!MyRenderer)
			MyRenderer = GetComponent<Renderer>();
		if(MyRenderer)
			MyRenderer.sortingOrder = -Mathf.RoundToInt((transform.position.y + AddZToSorting) * SortingPrecision);
	}
}
