/*
 * Destroys its GameObject after TimeToDie seconds, fading an optional sprite and text mesh from
 * their starting alpha to zero over that time. It can also die at once in Awake, or destroy its
 * parent on request.
 */
using UnityEngine;

public class ELVONEXEmoKid : MonoBehaviour
{
    public bool DieOnAwake = false;

    public float TimeToDie;
    public SpriteRenderer SpriteRendererToFadeOut;
    float StopwatchOfDeath = 0;
    public TextMesh TextMeshToFadeOut;

    /// <summary>
    /// An exponent above 1 makes the fade start slowly and finish quickly. Values of 1 or below
    /// give a linear fade.
    /// </summary>
    public float PowOfFade = 1f;

    float DefaultFadeOutAlpha = 1f;
    float DefaultTextFadeOutAlpha = 1f;

	void Awake () 
    {
        if (DieOnAwake)
        {
            KillMyself();
        }
    }

    void Start()
    {
        // The alphas are captured in Start, so the fade scales down from whatever alpha the
        // components had then.
        if (SpriteRendererToFadeOut)
        {
            DefaultFadeOutAlpha = SpriteRendererToFadeOut.color.a;
        }

        if (TextMeshToFadeOut)
        {
            DefaultTextFadeOutAlpha = TextMeshToFadeOut.color.a;
        }
    }

    /// <summary>
    /// The elapsed fraction of TimeToDie, clamped to 0..1. It is 0 when TimeToDie is not positive.
    /// </summary>
    public float GetFadeOutDelta()
    {
        if(TimeToDie>0)
        {
            return Mathf.Clamp(StopwatchOfDeath / TimeToDie, 0, 1);
        }

        return 0;
    }
	
	// Update is called once per frame
	void Update () 
    {
        // A TimeToDie of zero or less turns off both the fade and the timed death.
        if (TimeToDie > 0)
        {
            StopwatchOfDeath += Time.deltaTime;

            if (SpriteRendererToFadeOut || TextMeshToFadeOut)
            {
                float fadeFraction = GetFadeOutDelta();

                if (PowOfFade > 1)
                {
                    // With PowOfFade 2, half the time gives a fraction of 0.25, so alpha keeps 75
                    // percent of its start value.
                    fadeFraction = Mathf.Pow(fadeFraction, PowOfFade);
                }

                if (SpriteRendererToFadeOut)
                {
                    Color c = SpriteRendererToFadeOut.color;
                    c.a = DefaultFadeOutAlpha * (1 - fadeFraction);
                    SpriteRendererToFadeOut.color = c;
                }

                if (TextMeshToFadeOut)
                {
                    Color c = TextMeshToFadeOut.color;
                    c.a = DefaultTextFadeOutAlpha * (1 - fadeFraction);
                    TextMeshToFadeOut.color = c;
                }
            }

            if (StopwatchOfDeath >= TimeToDie)
            {
                KillMyself();
            }
        }
    }

    public void KillMyself()
    {
        Destroy(this.gameObject);
    }

    public void KillMyParentAndMyself()
    {
        // Destroying the parent also destroys this child with it.
        if (transform.parent)
        {
            Destroy(transform.parent.gameObject);
        }
        else
        {
            KillMyself();
        }
    }
}
