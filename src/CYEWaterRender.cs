using UnityEngine;

//////////////////////////////////////////////
//
// CYEWaterRender
//
// Water rendering of the battle map; the world controller only checks whether it is on.
//
//////////////////////////////////////////////
public class CYEWaterRender : MonoBehaviour
{
}
