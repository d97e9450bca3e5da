/*
 * Heart pickup that hides its mesh and collider, plays its sound, adds one heart and plays each
 * particle system. After the longest particle duration it hands itself back through the creator's
 * DeactivateHeart.
 */
using UnityEngine;

public class heartScript : Pickup
{
    public ParticleSystem[] particles;

    public override void PickUp()
    {
        meshRenderer.enabled = false;
        sphereCollider.enabled = false;
        AudioController._.HeartPickup();
        PlayerController._.AddHearths(1);

        float maxduration = 0f;
        foreach (var particle in particles)
        {
            particle.Play();
            if (particle.duration > maxduration)
            {
                maxduration = particle.duration;
            }
        }
        Invoke("Disable", maxduration);
    }

    protected override void Disable()
    {
        creator.DeactivateHeart(gameObject);
    }
}
