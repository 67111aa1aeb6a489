using UnityEngine;

//////////////////////////////////////////////
//
// CYEDayNightController
//
// Day and night look of the map; the world controller only looks it up.
//
//////////////////////////////////////////////
public class CYEDayNightController : MonoBehaviour
{
}
