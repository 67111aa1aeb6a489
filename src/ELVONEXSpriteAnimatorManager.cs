using UnityEngine;
using System.Collections.Generic;

//////////////////////////////////////////////
//
// ELVONEXSpriteAnimatorManager
//
// Runs UpdateAnimation of every playing complex sprite animator once a frame, instead of
// each animator having an Update of its own.
//
//////////////////////////////////////////////
public class ELVONEXSpriteAnimatorManager : MonoBehaviour
{
	private static ELVONEXSpriteAnimatorManager m_Instance = null;

	/// <summary>
	/// Lives on the world controller's object when there is one; created on first use.
	/// </summary>
	public static ELVONEXSpriteAnimatorManager Get()
	{
		if(m_Instance == null)
		{
			m_Instance = (ELVONEXSpriteAnimatorManager)FindObjectOfType(typeof(ELVONEXSpriteAnimatorManager));

			if(m_Instance == null)
			{
				GameObject owner = CYEWorldController.Get() ? CYEWorldController.Get().gameObject : new GameObject("ELVONEXSpriteAnimatorManager");
				m_Instance = owner.AddComponent<ELVONEXSpriteAnimatorManager>();
			}
		}

		return m_Instance;
	}

	private LinkedList<ELVONEXComplexSpriteAnimator> Animators = new LinkedList<ELVONEXComplexSpriteAnimator>();

	void OnDestroy()
	{
		// Clearing frees the nodes, so their animators can join the next manager.
		Animators.Clear();
		if(m_Instance == this)
			m_Instance = null;
	}

	public void AddComplexSpriteAnimator(LinkedListNode<ELVONEXComplexSpriteAnimator> node)
	{
		if(node == null || node.List != null)
			return;

		Animators.AddLast(node);
	}

	public void RemoveComplexSpriteAnimator(LinkedListNode<ELVONEXComplexSpriteAnimator> node)
	{
		if(node == null || node.List != Animators)
			return;

		Animators.Remove(node);
	}

	void Update()
	{
		// The next node is taken first, because an animator may remove itself while updating.
		LinkedListNode<ELVONEXComplexSpriteAnimator> node = Animators.First;
		while(node != null)
		{
			LinkedListNode<ELVONEXComplexSpriteAnimator> next = node.Next;

			if(node.Value)
				node.Value.UpdateAnimation();
			else
				Animators.Remove(node);

			node = next;
		}
	}
}
