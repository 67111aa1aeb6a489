/*
 * Removes the SpriteRenderer and CYESpriteSorter from its GameObject, then removes itself. This
 * happens either in Awake or once DestroyAfterTime seconds have passed; the GameObject itself
 * stays.
 */
using UnityEngine;

public class ELVONEXDestroySpriteRenderer : MonoBehaviour
{
    public bool DestroyOnAwake = true;

    SpriteRenderer MySpriteRenderer;
    CYESpriteSorter MySpriteSorter;

    public float DestroyAfterTime;
    float Timer;

	void Awake ()
    {
        MySpriteRenderer = GetComponent<SpriteRenderer>();
        MySpriteSorter = GetComponent<CYESpriteSorter>();

        if (DestroyOnAwake)
        {
            DoDestroy();
        }
    }

    void DoDestroy()
    {
        if (MySpriteRenderer)
        {
            Destroy(MySpriteRenderer);
        }

        if (MySpriteSorter)
        {
            Destroy(MySpriteSorter);
        }

        // Removing this component ends its Update calls, so the timed destruction happens once.
        Destroy(this);
    }
	
	void Update ()
    {
        // A DestroyAfterTime of zero or less turns the timer off.
        if (DestroyAfterTime > 0)
        {
            Timer += Time.deltaTime;

            if (Timer >= DestroyAfterTime)
            {
                DoDestroy();
            }
        }
	}
}
