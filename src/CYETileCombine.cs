using UnityEngine;

//////////////////////////////////////////////
//
// CYETileCombine
//
// Combines the look of neighbouring tiles; the world controller calls Recombine once, after
// the margin is built.
//
//////////////////////////////////////////////
public class CYETileCombine : MonoBehaviour
{
	public void Recombine()
	{
		throw new System.NotImplementedException();
	}
}
