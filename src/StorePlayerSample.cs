using UnityEngine;

public class StorePlayerSample : MonoBehaviour {

	private SpawnPoint spawnPoint;
	private Player spawnedPlayer;

	protected void Awake()
	{
		spawnPoint = GetComponentInChildren<SpawnPoint>();
	}

	public virtual void DisplayItem(PlayerDefinition playerDefinition) {
		// Each call destroys the previous sample before spawning a new one, so at most one preview
		// exists at a time.
		if (spawnedPlayer != null) Destroy(spawnedPlayer.gameObject);
		
		// spawn in a new player with our player definition
		spawnedPlayer = Player.Spawn(playerDefinition, spawnPoint);
		spawnedPlayer.SetInactive();


		Renderer[] renderers = spawnedPlayer.GetComponentsInChildren<Renderer>();
		foreach (Renderer r in renderers) {
			// Moving every renderer onto the GUI sorting layer draws the sample over the menu.
			r.sortingLayerName = "GUI";
		}
	}
}
