using UnityEngine;

//////////////////////////////////////////////
//
// CYEMarginGenerator
//
// Builds the decoration margin around the map's tiles. The world controller recombines the
// tiles only after WasBuild is set.
//
//////////////////////////////////////////////
public class CYEMarginGenerator : MonoBehaviour
{
	[HideInInspector]
	public bool WasBuild = false;

	// The decoration put around the map, Width tiles deep.
	public GameObject MarginTilePrefab;
	public int Width = 1;

	void Start()
	{
		CYEWorldController world = CYEWorldController.Get();
		if(MarginTilePrefab && world)
		{
			for(int x = -Width; x < world.SizeX + Width; x++)
				for(int y = -Width; y < world.SizeY + Width; y++)
				{
					if(x >= 0 && x < world.SizeX && y >= 0 && y < world.SizeY && world.GetTileAtIndex(x, y))
						continue;
					Vector3 position = world.GlobalBounds.min + new Vector3(x + 0.5f, y + 0.5f, 0);
					position.z = 0;
					GameObject margin = Instantiate(MarginTilePrefab, position, Quaternion.identity) as GameObject;
					margin.transform.parent = transform;
					if(!margin.GetComponent<CYEMarginTile>())
						margin.AddComponent<CYEMarginTile>();
				}
		}
		WasBuild = true;
	}
}
