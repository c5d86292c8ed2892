/*
 * Spawn point that spawns only through Spawn(id), and skips ids already in the collected set.
 */
using UnityEngine;

public class CollectibleItemSpawnPoint : SpawnPoint
{
    protected override void Awake()
    {
        base.Awake();
        // Cleared after base.Awake, overriding whatever the base set.
        spawnOnStart = false;
    }

    public void Spawn(string collectibleId)
    {
        if (!CollectibleItem.CollectedItems.Contains(collectibleId))
        {
            GameObject spawnedItem = Spawn();

            if (spawnedItem != null)
            {
                // Expects the spawned object or one of its children to carry a CollectibleItem.
                CollectibleItem collectibleItem = spawnedItem.GetComponentInChildren<CollectibleItem>();

                collectibleItem.CollectibleId = collectibleId;
            }
        }
    }
}
