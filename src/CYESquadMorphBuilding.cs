using UnityEngine;

//////////////////////////////////////////////
//
// CYESquadMorphBuilding
//
// Marks a building where squads of other types may join (they morph).
//
//////////////////////////////////////////////
public class CYESquadMorphBuilding : MonoBehaviour
{
}
