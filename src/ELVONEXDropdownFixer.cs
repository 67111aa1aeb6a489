/*
 * Destroys its GameObject once its CanvasGroup's alpha reaches zero; without a CanvasGroup it does
 * nothing.
 */
using UnityEngine;

public class ELVONEXDropdownFixer : MonoBehaviour 
{
    CanvasGroup MyCanvasGroup;

	void Awake () 
	{
        MyCanvasGroup = GetComponent<CanvasGroup>();
	}
	
	void Update () 
	{
        if (MyCanvasGroup && MyCanvasGroup.alpha <= 0)
        {
            Destroy(gameObject);
        }
	}
}
