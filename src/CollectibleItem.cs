/*
 * On its first trigger contact with any collider, a pickup records its id, hides itself, plays a
 * sound, credits crystals and the run's brain count, and dispatches a CollectedBrainsEvent.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DarkTonic.MasterAudio;

public class CollectibleItem : Cydalor.Core.CoreBehaviour
{
    /// <summary>
    /// Static, so ids persist across instances, and spawn points check it to skip collected items.
    /// </summary>
    public static HashSet<string> CollectedItems = new HashSet<string>();

    public string CollectibleId;
    public ParticleSystem particleEffect;
    public bool isBigBrain;

    bool collected = false;

    void OnTriggerEnter(Collider other)
    {
        // Guards against counting repeat trigger contacts.
        if (!collected)
        {
            // Add to list of collected items
            CollectedItems.Add(CollectibleId);

            // Play Sound
            collected = true;
            MasterAudio.PlaySound3DAtTransform("Bubble_Pop", null);

            // Hide yourself
            GetComponent<Renderer>().enabled = false;
            GetComponent<Collider>().enabled = false;

            int crystalMultiplier = Inventory.CrystalsMultiplier;

            // Check for hat
            if ((Player.Main != null) && (Player.Main.PlayerDef.hat != null) && Player.Main.PlayerDef.hat.Id != null)
            {
                // The configured special hat multiplies the inventory multiplier by a configured
                // factor.
                if(Player.Main.PlayerDef.hat.Id == AppConfig.Get<string>("Unlockables.SpecialHatId", "DragonHat"))
                {
                    crystalMultiplier *= AppConfig.Get<int>("Unlockables.SpecialHatMultiplierAddition", 2);
                }
            }

            int additionalBrainMultiplier = 1;

            if(isBigBrain)
            {
                additionalBrainMultiplier = 3;
            }

            // Example: multiplier 1, special hat times 2 and a big brain times 3 give 6.
            int numBrains = additionalBrainMultiplier * crystalMultiplier;

            // Update collectibles count
            GameManager.Main.NumBrainsCollectedThisRun += numBrains;
            Inventory.Crystals += numBrains;

            // Dispatch collected event
            GetContext().GetEventDispatcher().DispatchEvent(new CollectedBrainsEvent() { Amount = numBrains });

            // Spawn particle effect
            if (particleEffect != null)
            {
                Instantiate(particleEffect, transform.position, transform.rotation);
                Destroy(gameObject);
            }

            StartCoroutine("DestroyGameObject");
        }
    }

    IEnumerator DestroyGameObject()
    {
        yield return new WaitForSeconds(2);
        StopCoroutine("DestroyGameObject");
    }
}
