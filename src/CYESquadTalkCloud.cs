using UnityEngine;

//////////////////////////////////////////////
//
// CYESquadTalkCloud
//
// The speech cloud shown over a squad (a prefab set in the graphics settings).
//
//////////////////////////////////////////////
public class CYESquadTalkCloud : MonoBehaviour
{
}
