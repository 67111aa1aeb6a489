using UnityEngine;
using System.Collections.Generic;

//////////////////////////////////////////////
//
// CYEMainResourcesController
//
// The battle's resources: the resource objects (its children) and how much of each type every
// side holds. A scene without resources has none of it, or no children.
//
//////////////////////////////////////////////
public class CYEMainResourcesController : MonoBehaviour
{
	private static CYEMainResourcesController m_Instance = null;

	public static CYEMainResourcesController Get()
	{
		if(m_Instance == null)
			m_Instance = (CYEMainResourcesController)FindObjectOfType(typeof(CYEMainResourcesController));

		return m_Instance;
	}

	public List<CYEResourcesInfoData> ResourcesQuantityForPlayer1 = new List<CYEResourcesInfoData>();
	public List<CYEResourcesInfoData> ResourcesQuantityForPlayer2 = new List<CYEResourcesInfoData>();

	// Every resource object of the battle; each one adds itself.
	[HideInInspector]
	public List<CYEResourceController> AllResourcesList = new List<CYEResourceController>();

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
	/// How much of a resource type the side holds; 0 when it holds none (or is no player side).
	/// </summary>
	public float GetResourceQuantity(CYE_PLAYER player, string type)
	{
		List<CYEResourcesInfoData> list = null;
		if(player == CYE_PLAYER.PLAYER1)
			list = ResourcesQuantityForPlayer1;
		else if(player == CYE_PLAYER.PLAYER2)
			list = ResourcesQuantityForPlayer2;

		if(list != null)
			foreach(CYEResourcesInfoData data in list)
				if(data != null && data.Type == type)
					return data.Quantity;

		return 0;
	}

	/// <summary>
	/// Adds to the quantity of a resource type the side holds.
	/// </summary>
	public void AddResourceQuantity(CYE_PLAYER player, string type, float amount)
	{
		List<CYEResourcesInfoData> list = player == CYE_PLAYER.PLAYER1 ? ResourcesQuantityForPlayer1 : player == CYE_PLAYER.PLAYER2 ? ResourcesQuantityForPlayer2 : null;
		if(list == null)
			return;

		foreach(CYEResourcesInfoData data in list)
			if(data != null && data.Type == type)
			{
				data.Quantity += amount;
				return;
			}

		CYEResourcesInfoData added = new CYEResourcesInfoData();
		added.Type = type;
		added.Quantity = amount;
		list.Add(added);
	}
}
