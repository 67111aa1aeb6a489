using UnityEngine;
using System.Collections;

//////////////////////////////////////////////
//
// CYELineDrawer
//
// Shows a squad's path as a line. SetPath takes the points (PathVertex items) to show; the
// drawing itself is rendering and is not done here, only the path is kept.
//
//////////////////////////////////////////////
public class CYELineDrawer : MonoBehaviour
{
	[System.Serializable]
	public class PathVertex
	{
		public Vector3 Position;
		// False where the step cannot be walked (shown differently).
		public bool Correct;
	}

	// The path last given to SetPath (a copy, so the caller may clear its own list).
	[HideInInspector]
	public ArrayList Path = new ArrayList();

	public void SetPath(ArrayList path)
	{
		Path = path != null ? new ArrayList(path) : new ArrayList();
	}
}
