using UnityEngine;
using System.Collections.Generic;

//////////////////////////////////////////////
//
// CYEPoolManager
//
// Keeps released squad flags and path line drawers switched off and hands them out again,
// so dragging does not instantiate a new object every time.
//
//////////////////////////////////////////////
public class CYEPoolManager : MonoBehaviour
{
	public enum ObjectType
	{
		SQUAD_FLAG,
		SQUAD_LINE_DRAWER
	}

	private static CYEPoolManager m_Instance = null;

	public static CYEPoolManager Get()
	{
		if(m_Instance == null)
			m_Instance = (CYEPoolManager)FindObjectOfType(typeof(CYEPoolManager));

		return m_Instance;
	}

	// Free objects by prefab. The prefab decides what an object looks like (a line drawer
	// differs per player and on the story map).
	private Dictionary<GameObject, Stack<GameObject>> FreeObjects = new Dictionary<GameObject, Stack<GameObject>>();
	// The prefab each pooled object was made from.
	private Dictionary<GameObject, GameObject> PrefabOfObject = new Dictionary<GameObject, GameObject>();

	void Awake()
	{
		m_Instance = this;
	}

	void OnDestroy()
	{
		if(m_Instance == this)
			m_Instance = null;
	}

	/// <summary>
	/// The prefab for a type: the squad flag, or the line drawer of the story map, of the
	/// Generia side (PLAYER2) or the default one.
	/// </summary>
	GameObject GetPrefab(ObjectType type, CYE_PLAYER player)
	{
		if(type == ObjectType.SQUAD_FLAG)
			return CYEMainConfig.Get().GameplaySettings.SquadFlagPrefab;

		CYEInputSettings settings = CYEMainConfig.Get().InputSettings;
		if(CYEWorldController.IsStoryMap && settings.StoryMapLineDrawerPrefab)
			return settings.StoryMapLineDrawerPrefab;
		if(player == CYE_PLAYER.PLAYER2 && settings.GeneriaLineDrawerPrefab)
			return settings.GeneriaLineDrawerPrefab;
		return settings.LineDrawerPrefab;
	}

	/// <summary>
	/// Returns an active object of the type, reused when one is free, else a new instance.
	/// Null when the type has no prefab.
	/// </summary>
	public GameObject Pull(ObjectType type, CYE_PLAYER player)
	{
		GameObject prefab = GetPrefab(type, player);
		if(!prefab)
			return null;

		GameObject result = null;
		Stack<GameObject> free;
		if(FreeObjects.TryGetValue(prefab, out free))
		{
			// Objects destroyed while pooled are skipped.
			while(free.Count > 0 && !result)
				result = free.Pop();
		}

		if(!result)
		{
			result = Instantiate(prefab) as GameObject;
			PrefabOfObject[result] = prefab;
		}

		result.transform.parent = null;
		result.SetActive(true);
		return result;
	}

	/// <summary>
	/// Takes an object back: it is switched off and kept under the pool manager.
	/// </summary>
	public void Push(GameObject obj, ObjectType type)
	{
		if(!obj)
			return;

		GameObject prefab;
		if(!PrefabOfObject.TryGetValue(obj, out prefab) || !prefab)
		{
			prefab = GetPrefab(type, CYE_PLAYER.MAX);
			if(!prefab)
			{
				Destroy(obj);
				return;
			}
			PrefabOfObject[obj] = prefab;
		}

		Stack<GameObject> free;
		if(!FreeObjects.TryGetValue(prefab, out free))
		{
			free = new Stack<GameObject>();
			FreeObjects[prefab] = free;
		}

		obj.SetActive(false);
		obj.transform.parent = transform;
		if(!free.Contains(obj))
			free.Push(obj);
	}
}
