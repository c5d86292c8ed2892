using UnityEngine;

/// <summary>
/// Spawns prefabs at its position as its own children, so they move and go away with it. With
/// spawnOnStart it spawns its prefab on Start when MeetsSpawnCriteria allows.
/// </summary>
public class SpawnPoint : Cydalor.Core.CoreBehaviour
{
    public GameObject prefab;
    public bool spawnOnStart = true;

    protected override void Start()
    {
        base.Start();

        if (spawnOnStart)
        {
            Spawn();
        }
    }

    /// <summary>
    /// Returns the spawned prefab, or null when the criteria are not met.
    /// </summary>
    public GameObject Spawn()
    {
        if (!MeetsSpawnCriteria())
        {
            return null;
        }

        return Spawn(prefab);
    }

    public GameObject Spawn(GameObject go)
    {
        GameObject clone = (GameObject)Instantiate(go, transform.position, transform.rotation);
        clone.transform.parent = transform;
        return clone;
    }

    protected virtual bool MeetsSpawnCriteria()
    {
        return prefab != null;
    }
}
