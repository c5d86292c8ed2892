/*
 * Crystal spawn point that spawns only after the player has travelled a random configured distance
 * since the last crystal spawn.
 */
using UnityEngine;

public class CrystalSpawnPoint : SpawnPoint
{
	Range distanceBetweenSpawns = new Range(0, 0);

	/// <summary>
	/// Static, so the spacing is shared by every crystal spawn point, not tracked per point.
	/// </summary>
	static float lastSpawnDistance = 0;

    protected override void Start()
    {
        base.Start();
        distanceBetweenSpawns.min = AppConfig.Get<float>("Gameplay.DistanceBetweenCrystalSpawns.Min", 50);
        distanceBetweenSpawns.max = AppConfig.Get<float>("Gameplay.DistanceBetweenCrystalSpawns.Max", 100);

        Spawn();
    }

	protected override bool MeetsSpawnCriteria()
	{
		// A new random gap is drawn on every check.
		float randomDistanceBetweenLastSpawn = Random.Range(distanceBetweenSpawns.min, distanceBetweenSpawns.max);
		float distanceTravelled = GameManager.Main.GetDistanceTravelledRaw();
		// A new run or a move back starts behind the last spawn, so the gap counts from here.
		lastSpawnDistance = Mathf.Min(lastSpawnDistance, distanceTravelled);

		// Example: last spawn at 100, travelled 160 and a gap of 50 spawn a crystal and record
		// 160.
		if(distanceTravelled - lastSpawnDistance >= randomDistanceBetweenLastSpawn)
		{
            lastSpawnDistance = GameManager.Main.GetDistanceTravelledRaw();
			return true;
		}

		return false;
	}
}
