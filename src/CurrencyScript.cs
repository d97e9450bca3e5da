/*
 * Coin pickup: hides the coin and turns off its collider, plays the sound, adds 1 to the
 * "TotalCurrency" stat and sends "UpdateCurrency" with 1.
 */
using UnityEngine;
using Alrenix.Framework.Utility;
using Alrenix.Framework.Stats;
using Alrenix.Framework.Events;

public class CurrencyScript : Pickup
{
    public ParticleSystem[] particles;

    public override void PickUp()
    {
        meshRenderer.enabled = false;
        sphereCollider.enabled = false;
        var maxDuration = 0f;

        AudioController._.CurrencyPickup();

        var stat = Singleton<StatManager>.Instance.GetStatValue("TotalCurrency");

        // A stat never set reports type Null and is seeded to 0 so the int read works.
        if (stat.type == StatDataType.Null)
            stat.SetValue(0);

        stat.SetValue(stat.GetValue<int>() + 1);
        SingletonClass<GameEventManager>.Instance.Notify("UpdateCurrency", new GameEventArgs(1));

        foreach (var particle in particles)
        {
            particle.Play();
            if (particle.duration > maxDuration)
                maxDuration = particle.duration;
        }

        // Returns the coin after the longest particle duration, e.g. 0.5 and 1.2 give 1.2 s.
        Invoke("Disable", maxDuration);
    }

    protected override void Disable()
    {
        creator.DeactivateCurrency(gameObject);
    }
}
