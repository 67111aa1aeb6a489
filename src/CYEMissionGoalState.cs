/*
 * Identifies an achieved mission goal by NameID; CYEBattleState.Merge unions goals by this name.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;

[Serializable]
public class CYEMissionGoalState
{
    public string NameID;

}
