/*
 * Scrolls a strip of LevelBlock instances past the camera. It spawns a block at an edge when the
 * strip no longer covers the screen there and destroys blocks that lie wholly off screen. New
 * blocks added at the right end of the recorded run take templates from the active LevelGroup and
 * are recorded in visitedBlocks, so panning back respawns the same sequence by index. Static lists
 * track every panner and the checkpoints of every spawned block. Start runs Init, which picks a
 * theme and links groups, then Reset, which fills the screen; SetDistanceTravelled moves on
 * through the groups.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityToolbag;
using System.Linq;

class VisitedTemplate {
	public LevelBlock blockTemplate;
	public VisitedTemplate next;
	public VisitedTemplate previous;

	public VisitedTemplate(LevelBlock template) {
		blockTemplate = template;
	}
}

public class LevelPanner : MonoBehaviour {
	/// <summary>
	/// Added to in Awake and removed from in OnDestroy.
	/// </summary>
	public static List<LevelPanner> AllPanners = new List<LevelPanner>();
	/// <summary>
	/// Holds checkpoints of the spawned blocks of all panners. Spawning adds a block's checkpoints
	/// and RemoveLevelBlock takes them out.
	/// </summary>
	public static List<Checkpoint> AllCheckpoints = new List<Checkpoint>();
	[SerializeField] private bool randomizeTheme;
	/// <summary>
	/// Set by Awake of a panner with isMainPanner; if several have it, the last to wake wins.
	/// </summary>
	public static LevelPanner MainPanner = null;
	[ResourcePath(typeof(LevelBlock))]
	public string headstartPath;
	public List<LevelBlock> debugBlocks = new List<LevelBlock>();
	public List<LevelGroup> levelGroups = new List<LevelGroup>();
	[SortableArray]
	public List<string> levelThemes = new List<string>();
	public bool isMainPanner;
	/// <summary>
	/// Scales horizontal pans, while vertical pans move blocks by one minus this. Example: at 0.5,
	/// Pan(4) shifts blocks 2 left and VerticalPan(4) lifts them 2. At 1.0 blocks stay put
	/// vertically.
	/// </summary>
	public float speedMutliplier = 1.0f;
	public bool shouldResetOnRestart = true;
	/// <summary>
	/// Ordered left to right, with consecutive indices.
	/// </summary>
	public LinkedList<LevelBlock> spawnedBlocks = new LinkedList<LevelBlock>();
	/// <summary>
	/// Defaults to a no-op lambda, so SpawnBlock invokes it without a null check.
	/// </summary>
	public System.Action<LevelBlock> onBlockSpawned = (a)=>{};

	/// <summary>
	/// Slot i holds the template of the block with index i, recorded in the order the blocks were
	/// first spawned at the right end.
	/// </summary>
	List<LevelBlock> visitedBlocks = new List<LevelBlock>();
	private LevelGroup activeGroup;
	/// <summary>
	/// Pan splits larger moves into steps of at most this many units, running the edge checks after
	/// each step.
	/// </summary>
	private const float maxPanAmount = 10.0f;
	private int debugBlockIndex = 0;

	void Awake() {
		if (isMainPanner) {
			// Set in Awake, before any Start runs.
			MainPanner = this;

			if (speedMutliplier != 1.0f) {
				Logger.Err("The main panner must have a speed multiplier of 1.0");
			}
		}

		AllPanners.Add(this);
	}

	/// <summary>
	/// Takes this panner's checkpoints out of the shared list, and the main-panner reference if
	/// it is this one.
	/// </summary>
	void OnDestroy() {
		AllPanners.Remove(this);
		foreach (LevelBlock block in spawnedBlocks) {
			foreach (Checkpoint cp in block.checkpoints) {
				AllCheckpoints.Remove(cp);
			}
		}
		if (MainPanner == this) {
			MainPanner = null;
		}
	}

	void Start() {
		Init();
		Reset();
	}

	public void Init() {
		Logger.Log("LevelPanner.Init");
		
		string theme = string.Empty;
		// Without randomizeTheme the theme stays empty, and groups fall back to their own stored
		// theme or to unthemed paths.
		if(levelThemes.Count > 0 && randomizeTheme) {
			theme = levelThemes[Random.Range(0, levelThemes.Count)];
			Logger.Log("Chosen Theme: " + theme);
		}
		
		foreach (LevelGroup group in levelGroups) {
			group.Init(theme);
		}

		// Each group gets its neighbours, which SetDistanceTravelled follows.
		if (levelGroups.Count >= 2) {
			for (int i = 1; i < levelGroups.Count; ++i) {
				LevelGroup current = levelGroups[i - 1];
				LevelGroup next = levelGroups[i];

				current.nextGroup = next;
				next.previousGroup = current;
			}
		}
	}

	public string GetCurrentBlockID() {
		// Reads the leftmost block, so at least one block must be spawned.
		return spawnedBlocks.First.Value.template.name;
	}

	public void Reset() {
		//NOTE - Using array here to avoid the collection being modified during the foreach below causing an exception
		var blocks = new LevelBlock[spawnedBlocks.Count];
		spawnedBlocks.CopyTo(blocks, 0);
		foreach (var block in blocks) {
			RemoveLevelBlock(block);
		}
	
		spawnedBlocks.Clear();
		visitedBlocks.Clear();

		// Needs at least one level group, and restarts progress from the first.
		activeGroup = levelGroups[0];
		debugBlockIndex = 0;
		CollectibleItem.CollectedItems.Clear();
		
		// Blocks are spawned at the right end until the strip's right edge passes the screen's;
		// with no blocks the level bounds sit at the origin, and the first block is placed at the
		// panner's position.
		while(GetLevelBounds().max.x < GetScreenBounds().max.x) {
			SpawnNewLevelBlock(BlockSpawnLocation.End);
		}
	}

	public void SetTheme(string theme, bool populate = true) {
		// Themes not listed are ignored. With populate false, queued templates stay unthemed until
		// their next refill.
		if(!levelThemes.Contains(theme)) {
			//Do nothing for themes that don't exist
			return;
		}

		foreach (LevelGroup group in levelGroups) {
			group.SetTheme(theme, populate);
		}
	}

	public void VerticalPan(float distance) {
		if (spawnedBlocks == null) {
			return;
		}
		
		foreach (LevelBlock block in spawnedBlocks) {
			block.transform.position += Vector3.up * distance * (1.0f - speedMutliplier);
		}
	}

	public void Pan(float distance) {
		// Example: distance -25 runs steps of -10, -10 and -5.
		float remainingDistance = Mathf.Abs(distance);
		while(remainingDistance > 0) {
			float amount = Mathf.Min(remainingDistance, maxPanAmount);
			remainingDistance -= amount;
			_Pan(amount * Mathf.Sign(distance));
		}
	}

	void _Pan(float distance) {
		if (spawnedBlocks == null) {
			return;
		}

		Vector3 delta = Vector3.left * distance * speedMutliplier;
		foreach (LevelBlock block in spawnedBlocks) {
			block.transform.position += delta;
		}

		// Level bounds are taken before either removal below, so the spawn check uses the strip as
		// it was after moving.
		Bounds screenBounds = GetScreenBounds();
		Bounds levelBounds = GetLevelBounds();
		
		// Each step removes at most one block and spawns at most one block at each edge.
		if(spawnedBlocks.First.Value.GetWorldBounds().max.x < screenBounds.min.x) {
			RemoveFirstLevelBlock();
		}
		if(spawnedBlocks.Last.Value.GetWorldBounds().min.x > screenBounds.max.x) {
			RemoveLastLevelBlock();
		}
		if(levelBounds.max.x < screenBounds.max.x) {
			SpawnNewLevelBlock(BlockSpawnLocation.End);
		}
		if(spawnedBlocks.First.Value.GetWorldBounds().min.x > screenBounds.min.x) {
			SpawnNewLevelBlock(BlockSpawnLocation.Beginning);
		}
	}

	public void SetDistanceTravelled(float newDistanceTravelled) {
		// The group advances at most once per call. Example: next groups at 100 and 300; a call
		// with 350 reaches the 100 group only, and the following call reaches the 300 one.
		if (activeGroup.nextGroup != null) {
			if (activeGroup.nextGroup.requireDistanceTravelled < newDistanceTravelled || activeGroup.instantNextGroup) {
				activeGroup = activeGroup.nextGroup;
			}
		}
	}

	public Bounds GetScreenBounds() {
		// Size is the world span between the viewport corners. The centre is the camera's x and y
		// offset by the panner's own, at the panner's z.
		Vector3 max = Camera.main.ViewportToWorldPoint(new Vector3(1, 1, 0));
		Vector3 min = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, 0));
		Vector3 size = max - min;
		Vector3 position = Camera.main.transform.position;
		Bounds bounds = new Bounds(new Vector3(position.x + transform.position.x, position.y + transform.position.y, transform.position.z), size);
		return bounds;
	}

	public Bounds GetLevelBounds() {
		if (spawnedBlocks.Count <= 0) {
			return new Bounds();
		}

		// Only the first and last blocks are measured, since spawned blocks sit edge to edge.
		Bounds bounds = spawnedBlocks.First.Value.GetWorldBounds();
		bounds.Encapsulate(spawnedBlocks.Last.Value.GetWorldBounds());
		return bounds;
	}

	void SpawnNewLevelBlock(BlockSpawnLocation location) {
		LevelBlock blockTemplate = GetNextTemplateInDirection(location);
		if(blockTemplate == null) {
			Logger.Err(string.Format("[LevelPanner] LevelPanner '{0}' has no block templates available for spawning in direction {1} or an empty block was found in the template list. Please check the block template list for any issues.",
			                         name, location));
			return;
		}

		DebugSpam("[LevelPanner] Spawning template [" + blockTemplate.name + "] Direction - " + location);
		// Recording happens before the index is set, so the new block's index equals its slot.
		// Example: visited count 6, last index 5; the new template is stored at slot 6 and the
		// block gets index 6.
		if(AtEndOfSpawnedBlocks() && location == BlockSpawnLocation.End){
			DebugSpam("[LevelPanner] At end of block chain. Adding template [" + blockTemplate.name + "] to visited blocks.");
			visitedBlocks.Add(blockTemplate);
		}


		LevelBlock newBlock = null;
		if (location == BlockSpawnLocation.End) {
			int spawnIndex = 0;
			// Right spawns take the last index plus one; the very first block gets 0.
			if (spawnedBlocks.Last != null) spawnIndex = spawnedBlocks.Last.Value.index+1;
			newBlock = SpawnBlock(blockTemplate, GetNextBlockPosition(location, blockTemplate), spawnIndex);
			spawnedBlocks.AddLast(newBlock);
		}
		else {
			int spawnIndex = 0;
			// Blocks left of the first visited one are not recorded and get indices below 0.
			if (spawnedBlocks.First != null) spawnIndex = spawnedBlocks.First.Value.index-1;
			newBlock = SpawnBlock(blockTemplate, GetNextBlockPosition(location, blockTemplate), spawnIndex);
			spawnedBlocks.AddFirst(newBlock);
		}
		AllCheckpoints.AddRange(newBlock.checkpoints);
	}

	void RemoveFirstLevelBlock() {
		RemoveLevelBlock(spawnedBlocks.First.Value);
	}

	void RemoveLastLevelBlock() {
		RemoveLevelBlock(spawnedBlocks.Last.Value);
	}

	void RemoveLevelBlock(LevelBlock block) {
		// The checkpoints leave the shared list before the block is destroyed.
		foreach (Checkpoint cp in block.checkpoints) {
			AllCheckpoints.Remove(cp);
		}

		ReleaseBlock(block);

		spawnedBlocks.Remove(block);
	}

	LevelBlock GetNextTemplateInDirection(BlockSpawnLocation location) {
		// Serve up block templates from the debug list first
		if(debugBlocks.Count > 0) {
			DebugSpam("[LevelPanner] Returning a debug block");
			return GetNextDebugBlockTemplate();
		}

		// Spawn the headstart
		if (GameManager.Main.headStartInProgress && !string.IsNullOrEmpty(headstartPath)) {
			return Resources.Load<LevelBlock>(headstartPath);
		}

		// Right of an unrecorded block below index -1 comes another unrecorded one.
		if(location == BlockSpawnLocation.End && !AtEndOfSpawnedBlocks() && spawnedBlocks.Last.Value.index >= -1) {
			DebugSpam("[LevelPanner] Not at end of block chain. Spawning next visited block");
			return GetNextBlockTemplate();
		}
		else if(location == BlockSpawnLocation.Beginning && !AtBeginningOfSpawnedBlocks()) {
			DebugSpam("[LevelPanner] Not at beginning of block chain. Spawning previous visited block");
			return GetPreviousBlockTemplate();
		}

		// Once per player, the main panner's second block is picked at random from blocks 52 to 57
		if (spawnedBlocks.Count == 1 && !PlayerConfig.Get("SeenNewBlock", false) && isMainPanner) {
			const int firstIndex = 52;
			const int endIndex = 58;
			int desiredIndex = Random.Range(firstIndex, endIndex);
			// Groups with 52 or fewer paths skip this; the flag is set only when the block is
			// served.
			if (activeGroup.BlockCount > desiredIndex) {
				PlayerConfig.Set("SeenNewBlock", true);
				return activeGroup.GetBlock(desiredIndex);
			}
		}

		DebugSpam("[LevelPanner] End of visited block chain. Returning random block");
		return activeGroup.GetRandomBlockTemplate();
	}

	private LevelBlock GetNextDebugBlockTemplate() {
		// Cycles through debugBlocks, wrapping to the start after the last.
		var result = debugBlocks[debugBlockIndex];
		debugBlockIndex++;
		if(debugBlockIndex == debugBlocks.Count) {
			debugBlockIndex = 0;
		}
		return result;
	}

	private bool AtEndOfSpawnedBlocks() {
		// True when no blocks exist or the last block's index has reached the last recorded slot.
		// Example: 6 recorded, last index 5 is true, last index 3 is false.
		if(spawnedBlocks.Last == null) {
			return true;
		}

		return spawnedBlocks.Last.Value.index >= (visitedBlocks.Count - 1);
	}

	private LevelBlock GetNextBlockTemplate() {
		if(!AtEndOfSpawnedBlocks() && spawnedBlocks.Last != null) {
			int index = spawnedBlocks.Last.Value.index + 1;
			DebugSpam("[LevelPanner] Spawning next block index: " + index);
			if((visitedBlocks.Count - 1) >= index) {
				return visitedBlocks[index];
			}
		}

		return null;
	}

	private bool AtBeginningOfSpawnedBlocks() {
		if(spawnedBlocks.First == null) {
			return true;
		}

		// Blocks at slot 0 or further left count as the beginning, so the group supplies anything
		// spawned left of them.
		return spawnedBlocks.First.Value.index <= 0;
	}

	private LevelBlock GetPreviousBlockTemplate() {
		if(!AtBeginningOfSpawnedBlocks() && spawnedBlocks.First != null) {
			int index = spawnedBlocks.First.Value.index - 1;
			// The previous slot is one left of the first block's index, and it is at least 0 here.
			DebugSpam("[LevelPanner] Spawning previous block index: " + index + " (" + visitedBlocks[index].name + ")");
			if(index >= 0) {
				return visitedBlocks[index];
			}
		}
		
		return null;
	}

	/// <summary>
	/// The first block goes at the panner's position. A right spawn is offset by the last block's
	/// width, while a left spawn uses the new template's own width, so its right edge meets the
	/// first block's left edge. Example: first block at x 20, new width 12 gives x 8.
	/// </summary>
	Vector3 GetNextBlockPosition(BlockSpawnLocation location, LevelBlock block) {
		if (spawnedBlocks.Count <= 0) {
			return transform.position;
		}

		if (location == BlockSpawnLocation.End) {
			LevelBlock lastBlock = spawnedBlocks.Last.Value;
			Bounds lastBlockBounds = lastBlock.GetWorldBounds();
			Vector3 lastBlockPosition = lastBlock.transform.position;
			return lastBlockPosition + Vector3.right * lastBlockBounds.size.x;
		}
		else {
			LevelBlock firstBlock = spawnedBlocks.First.Value;
			Bounds currentBlockBounds = block.GetBounds();
			Vector3 firstBlockPosition = firstBlock.transform.position;
			return firstBlockPosition + Vector3.left * (currentBlockBounds.size.x);			
		}
	}

	/// <summary>
	/// Respawns every visible block from its recorded template (an unrecorded one from its own) at
	/// the same position, then destroys the old ones. New checkpoints are added before the old ones are removed from AllCheckpoints.
	/// </summary>
	public void ResetCurrentBlocks() {
		var newSpawnedBlocks = new LinkedList<LevelBlock>();
		foreach (LevelBlock block in spawnedBlocks) {
			LevelBlock newBlock = SpawnBlock(block.index < 0 ? block.template : visitedBlocks[block.index], block.transform.position, block.index);
			newSpawnedBlocks.AddLast(newBlock);
			AllCheckpoints.AddRange(newBlock.checkpoints);
		}

		//NOTE - Using array here to avoid the collection being modified during the foreach below causing an exception
		LevelBlock[] toRelease = spawnedBlocks.ToArray();
		foreach (LevelBlock block in toRelease) {
			RemoveLevelBlock(block);
		}

		// Swapped in only after the removal loop, because RemoveLevelBlock deletes from
		// spawnedBlocks, which must still be the old list.
		spawnedBlocks = newSpawnedBlocks;
	}

	public LevelBlock SpawnBlock(LevelBlock template, Vector3 position, int index) {
		GameObject spawnedObj = (GameObject) Instantiate(template.gameObject, position, Quaternion.identity);
		// Spawned blocks become children of the panner.
		spawnedObj.transform.parent = transform;

		if(spawnedObj == null) {
			return null;
		}

		LevelBlock block = spawnedObj.GetComponent<LevelBlock>();
		block.template = template;
		block.checkpoints = spawnedObj.GetComponentsInChildren<Checkpoint>();
		block.panner = this;
		block.index = index;

		CollectibleItemSpawnPoint[] spawnPoints = block.gameObject.GetComponentsInChildren<CollectibleItemSpawnPoint>();
		for(int i = 0; i < spawnPoints.Length; ++i) {
			var spawnPoint = spawnPoints[i];
			// Ids combine the block index and spawn point order. Example: block 3's second point
			// gets 3-1, so respawning a slot reuses the same ids.
			string id = index.ToString()+"-"+i;
			spawnPoint.Spawn(id);
		}

		// Listeners run after template, checkpoints, panner and index are set. Callers add the
		// checkpoints to AllCheckpoints themselves.
		onBlockSpawned(block);

		return block;
	}

	public void ReleaseBlock(LevelBlock block) {
		// Unity defers the destruction to the end of the frame.
		Destroy(block.gameObject);
	}

	void OnDrawGizmos() {
		Bounds screenBounds = GetScreenBounds();
		Gizmos.color = Color.red;
		// Red shows the screen bounds; the yellow level bounds are drawn only in play mode, when
		// blocks exist.
		Gizmos.DrawWireCube(screenBounds.center, screenBounds.size);

		if (Application.isPlaying) {
			Gizmos.color = Color.yellow;
			Bounds levelBounds = GetLevelBounds();
			Gizmos.DrawWireCube(levelBounds.center, levelBounds.size);
		}
	}

	void DebugSpam(string msg) {
	}

	private void DrawDebugBlockOrdering() {
		if (!isMainPanner) {
			return;
		}

		float yOffset = 0.0f;
		int visitedBlockIndex = 0;
		// Each recorded template is drawn in red, one row every 14 pixels downward. The template
		// of the spawned block occupying that slot is drawn in blue beside it.
		foreach (LevelBlock block in visitedBlocks) {
			string spawnedBlockName = null;
			foreach(LevelBlock spawned in spawnedBlocks) {
				if(visitedBlockIndex == spawned.index) {
					spawnedBlockName = spawned.template.name;
				}
			}

			DebugDraw.DrawText(block.name,
			                   new Vector2(5, ((Screen.height / 2.0f) + 40) - yOffset),
			                   Vector2.zero,
			                   Color.red,
			                   9,
			                   TextAnchor.LowerLeft,
			                   1.0f);
			
			if(spawnedBlockName != null) {
				DebugDraw.DrawText(spawnedBlockName,
				                   new Vector2(75, ((Screen.height / 2.0f) + 40) - yOffset),
				                   Vector2.zero,
				                   Color.blue,
				                   9,
				                   TextAnchor.LowerLeft,
				                   1.0f);
			}

			visitedBlockIndex++;
			yOffset += 14.0f;
		}
	}
}
