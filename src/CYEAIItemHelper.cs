using UnityEngine;

/// <summary>
/// Marks an item prefab as one the computer opponent may use; CYEItem keeps it as AIHelper.
/// </summary>
public class CYEAIItemHelper : MonoBehaviour
{
}
