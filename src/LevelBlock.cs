/*
 * Sizes and draws a level segment for a LevelPanner, which fills in its template, panner,
 * checkpoints and index when it spawns it. Its bounds are width wide, 30 units tall and flat in
 * depth. DeleteObstacles strips a block down to its checkpoints and ground.
 */
using UnityEngine;

/// <summary>
/// A horizontal level segment whose transform position is its bottom-left corner; index is its slot
/// in the panner's visited list, below 0 for an unrecorded block left of the first.
/// </summary>
public class LevelBlock : MonoBehaviour {
	[HideInInspector] public int index;
	[HideInInspector] public LevelBlock template;
	[HideInInspector] public LevelPanner panner;
	[HideInInspector] public Checkpoint[] checkpoints;
	public float width = 10;

	void Update() {
		// Only blocks of the main panner label themselves, with their template name and slot, when
		// debug drawing is on.
		if (panner && panner.isMainPanner) {
			if (BuildConfig.DebugDrawEnabled) {
			Vector3 anchor = GetWorldBounds().center;
			string text = template.name+" - ["+index+"]";
			Vector3 screenPosition = Camera.main.WorldToScreenPoint(anchor + Vector3.forward);
			DebugDraw.DrawText(text, screenPosition, new Vector2(150, 50), Color.grey, 9, TextAnchor.LowerLeft, 1.0f);
			// The red copy is drawn one pixel up and right of the grey one, so the grey shows as a
			// drop shadow.
			screenPosition.y += 1;
			screenPosition.x += 1;
			DebugDraw.DrawText(text, screenPosition, new Vector2(150, 50), Color.red, 9, TextAnchor.LowerLeft, 1.0f);
			}
		}
	}

	/// <summary>
	/// The centre is offset by half the size, so the box spans right and up from the position.
	/// Example: width 10 at (5,0,0) gives centre (10,15,0) and x from 5 to 15.
	/// </summary>
	public Bounds GetWorldBounds() {
		Bounds bounds = GetBounds();
		Vector3 center = bounds.size / 2.0f;
		return new Bounds(transform.position + center, bounds.size);
	}

	public Bounds GetBounds() {
		return new Bounds(Vector3.zero, new Vector3(width, 30.0f, 0.0f));
	}

	void OnDrawGizmos() {
		Bounds bounds = GetBounds();
		Vector3 size = new Vector3(bounds.size.x, bounds.size.y, 0.0f);
		Gizmos.DrawWireCube(transform.position + size / 2.0f, size);
	}

	public void DeleteObstacles() {
		// Checkpoints are first made direct children of the block, so destroying their old parents
		// below cannot take them along.
		Checkpoint[] myCheckpoints = GetComponentsInChildren<Checkpoint>();
		foreach (Checkpoint cp in myCheckpoints) {
			if (cp.transform.parent != transform) {
				cp.transform.SetParent(transform);
			}
		}

		// This destroys every descendant except checkpoints, Ground-tagged objects and the block
		// itself; children of a ground object are still destroyed.
		Transform[] transforms = GetComponentsInChildren<Transform>();
		foreach (Transform t in transforms) {
			if (t.GetComponent<Checkpoint>() != null ||
				t.gameObject.tag == "Ground" ||
				t == transform) {
				continue;
			}
			Destroy(t.gameObject);
		}
	}
}
