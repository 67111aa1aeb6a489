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

	void Start()
	{
		throw new System.NotImplementedException();
	}
}
