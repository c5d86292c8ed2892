/*
 * Serializable set of LevelBlock resource paths for one stage of the level. Init reads the stage's
 * start distance from AppConfig and sets a theme, which rewrites paths to themed variants where
 * they exist. GetRandomBlockTemplate deals templates from a shuffled queue, refilled whenever it
 * runs empty, and keeps the template it just served from coming up next. LevelPanner links the
 * groups through nextGroup and previousGroup.
 */
using System;
using System.Collections.Generic;
using UnityToolbag;
using UnityEngine;

[Serializable]
public class LevelGroup {
	public string groupKey;
	/// <summary>
	/// LevelPanner moves to this group once the distance passed to SetDistanceTravelled exceeds
	/// this value.
	/// </summary>
	public float requireDistanceTravelled;
	/// <summary>
	/// When set on the active group, LevelPanner moves on to the next group at the next
	/// SetDistanceTravelled call, whatever the distance.
	/// </summary>
	public bool instantNextGroup;
	[HideInInspector] public LevelGroup nextGroup;
	[HideInInspector] public LevelGroup previousGroup;
	[SortableArray]
	[ResourcePath(typeof(LevelBlock))]
	public List<string> blockPaths = new List<string>();
	[HideInInspector] public Queue<LevelBlock> availableBlockTemplates = new Queue<LevelBlock>();
	[HideInInspector] public LevelBlock previousTemplate;
	private string levelTheme;

	public int BlockCount {
		get { return blockPaths.Count; }
	}

	public void Init(string theme = "") {
		if (!string.IsNullOrEmpty(groupKey)) {
			requireDistanceTravelled = AppConfig.Get("Gameplay.BlockGroupStartingDistances." + groupKey, requireDistanceTravelled);
		}

		SetTheme(theme);
	}

	public void SetTheme(string theme, bool populate = true) {
		// Only the first path is probed. If it has no themed variant, the whole group falls back
		// to unthemed paths.
		LevelBlock blockTemplate = blockPaths.Count > 0 ? GetThemedBlockTemplate(blockPaths[0], theme) : null;
		if(blockTemplate == null) {
			theme = string.Empty;
		}

		levelTheme = theme;
		if (populate) {
			PopulateAvailableBlockTemplates();
		}
	}

	public LevelBlock GetRandomBlockTemplate() {
		if (blockPaths.Count == 0) {
			return null;
		}
		
		// A single path bypasses the queue and previousTemplate, so that block repeats. An empty
		// theme here still resolves to the group's theme.
		if (blockPaths.Count == 1) {
			return GetThemedBlockTemplate(blockPaths[0], string.Empty);
		}
		
		if (availableBlockTemplates.Count <= 0) {
			PopulateAvailableBlockTemplates();
		}
		
		LevelBlock result = availableBlockTemplates.Dequeue();
		previousTemplate = result;
		return result;
	}

	/// <summary>
	/// Disabled-name checks use the unthemed template's name. A themed variant replaces a template
	/// where one loads, and the template served last is left out.
	/// </summary>
	private void PopulateAvailableBlockTemplates() {
		string[] disabledTemplates = AppConfig.Get<string[]>("Gameplay.DisabledBlockTemplates", null);
		List<LevelBlock> templates = new List<LevelBlock>();
		foreach (string blockPath in blockPaths) {
			LevelBlock template = Resources.Load<LevelBlock>(blockPath);

			// Setup all the templates we know about that are enabled that aren't the most recent block
			if (IsTemplateDisabled(disabledTemplates, template)) {
				continue;
			}

			LevelBlock blockTemplate = template;
			if(!string.IsNullOrEmpty(levelTheme)) {
				LevelBlock themedTemplate = GetThemedBlockTemplate(blockPath);
				if(themedTemplate != null) {
					//We found a themed template, use it
					blockTemplate = themedTemplate;
				}
			}
			if (blockTemplate == previousTemplate) {
				continue;
			}
			templates.Add(blockTemplate);
		}

		// Randomize order
		LevelBlock oldPrevTemplate = previousTemplate;
		availableBlockTemplates.Clear();
		// With nothing else to serve, the previous template comes again.
		if (templates.Count == 0 && oldPrevTemplate != null) {
			templates.Add(oldPrevTemplate);
			oldPrevTemplate = null;
		}
		while (templates.Count > 0) {
			int idx = UnityEngine.Random.Range(0, templates.Count);
			LevelBlock value = templates[idx];
			availableBlockTemplates.Enqueue(value);
			templates.RemoveAt(idx);

			// Put the previous template back in the mix to reduce repetitive spawning
			if (oldPrevTemplate != null) {
				templates.Add(oldPrevTemplate);
				oldPrevTemplate = null;
			}
		}
	}

	public LevelBlock GetBlock(int index) {
		if (index < 0 || index >= blockPaths.Count) {
			return null;
		}

		return GetThemedBlockTemplate(blockPaths[index]);
	}

	/// <summary>
	/// An empty theme argument means the group's theme. The segment after LevelBlocks is replaced:
	/// LevelBlocks/X/Block with theme T becomes LevelBlocks/T/Block. Paths of fewer than three
	/// segments are returned unchanged.
	/// </summary>
	public string GetThemedPath(string path, string theme = "") {
		if(string.IsNullOrEmpty(theme)) {
			theme = levelTheme;
		}
		if(!string.IsNullOrEmpty(theme)) {
			string[] split = path.Split('/');
			const int minValidSplitLength = 3;
			if(split.Length >= minValidSplitLength) {
				// When no segment is LevelBlocks, IndexOf gives -1, so after the increment the
				// first segment is the one replaced.
				int themedStringIndex = Array.IndexOf(split, "LevelBlocks");
				
				const int numWordsAfterLevelBlocksToArbitratilyIncrementBy = 1;
				themedStringIndex += numWordsAfterLevelBlocksToArbitratilyIncrementBy;
				split[themedStringIndex] = theme;
				
				path = String.Join("/", split);
			}
		}
		return path;
	}

	private LevelBlock GetThemedBlockTemplate(string path, string theme = "") {
		path = GetThemedPath(path, theme);
		return Resources.Load<LevelBlock>(path);
	}
	
	/// <summary>
	/// A template that failed to load counts as disabled. Names must match disabled entries
	/// exactly.
	/// </summary>
	private bool IsTemplateDisabled(string[] disabledTemplates, LevelBlock template) {
		if (template == null) {
			return true;
		}

		if (disabledTemplates == null || disabledTemplates.Length <= 0) {
			return false;
		}

		foreach (string disabledTemplate in disabledTemplates) {
			if (template.name.Equals(disabledTemplate)) {
				return true;
			}
		}
		return false;
	}
}
