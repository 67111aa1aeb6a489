/*
 * Destroys its GameObject once the watched ParticleSystem is non-looping and has no live
 * particles.
 */
using UnityEngine;

public class ELVONEXDestroyWhenNoParticles : MonoBehaviour
{
    public ParticleSystem ParticleToWatch;

    void Start()
    {

    }

    void Update()
    {
        if (ParticleToWatch && ParticleToWatch.loop == false && ParticleToWatch.particleCount == 0)
        {
            Destroy(gameObject);
        }
    }
}
