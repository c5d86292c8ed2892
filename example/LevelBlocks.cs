/*
 * Builds level block prefabs in code and registers them with the host under one path per theme and
 * block name. It also describes which blocks the main and background panners may pick from. Each
 * entry in blocks is a fill action; Block runs it on a fresh prefab after adding LevelBlock and a
 * backdrop sprite. Start and Ground set the block's width as they lay ground, so the last Ground
 * call decides it. The fills read fields that Prefabs.Register sets up before it calls Register
 * here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static Build;

/// <summary>
/// Level block prefabs, registered for each theme under "Prefabs/LevelBlocks/&lt;Theme&gt;/&lt;Name&gt;",
/// and the level groups of the main and background panners. A block's ground runs from y 0 to 2;
/// it carries a checkpoint near its start, with a run-up before any hole or obstacle.
/// </summary>
public static class LevelBlocks
{
    /// <summary>
    /// Keyed by block name. x values run along the block from its start, and y 2 is the top of the
    /// ground. In "Hole", ground runs 0–8 and then 13–16, leaving a 5-unit gap, and the block ends
    /// at 16.
    /// </summary>
    static readonly Dictionary<string, Action<Transform>> blocks = new Dictionary<string, Action<Transform>>()
    {
        { "Flat", b => { Start(b, 10f); Prefabs.BrainSpawn(b, 5f); } },
        { "Brains", b => { Start(b, 10f); Prefabs.BrainSpawn(b, 3f); Prefabs.BrainSpawn(b, 6f); Prefabs.BrainSpawn(b, 9f); } },
        { "BigBrain", b => { Start(b, 10f); Prefabs.BrainSpawn(b, 5f, true); } },
        { "Crystals", b => { Start(b, 10f); Prefabs.CrystalSpawn(b, 5f); } },
        { "Hole", b => { Start(b, 8f); Ground(b, 13f, 16f); Prefabs.BrainSpawn(b, 14f); } },
        { "WideHole", b => { Start(b, 10f); Ground(b, 18f, 24f); } },
        { "Crate", b => { Start(b, 16f); Prefabs.Obstacle("Crate", b, 11f, 1.5f, 2f); } },
        { "Melons", b => { Start(b, 12f); for (int i = 0; i < 4; i++) { Prefabs.Melon(b, 3f + 2.5f * i); } } },
        { "Chair", b => { Start(b, 10f); Prefabs.Chair(b, 4f); } },
        { "Bomb", b => { Start(b, 10f); Prefabs.Bomb(b, 6f); } },
        { "Tennis", b => { Start(b, 16f); Prefabs.PressButton(b, 2f, Prefabs.TennisMachine(b, 13f), "StartTennisMachine", false); } },
        { "Crane", b => { Start(b, 14f); Prefabs.PressButton(b, 1f, Prefabs.Crane(b, 8f), "LetGoCraneHook", true); } },
        { "Glove", b => { Start(b, 14f); Prefabs.PressButton(b, 2f, Prefabs.BoxingGlove(b, 10f), "StartBoxingClove", false); } },
    };

    public static void Register()
    {
        foreach (string theme in Prefabs.Themes)
        {
            foreach (KeyValuePair<string, Action<Transform>> block in blocks)
            {
                // Every theme gets every block, for example "Prefabs/LevelBlocks/Night/Hole".
                Host.RegisterResource(Prefabs.BlockRoot + theme + "/" + block.Key, Block(block.Key, theme, block.Value));
            }
            // The background block lays no ground, so its width is set directly to 20.
            Host.RegisterResource(Prefabs.BlockRoot + theme + "/Background", Block("Background", theme, b => { Sprite("Hills", b, "Hills" + theme); b.GetComponent<LevelBlock>().width = 20f; }));
        }
        // The head start reuses the Brains fill under the Base theme, registered at its own path
        // outside the theme folders.
        Host.RegisterResource(Prefabs.HeadstartPath, Block("Headstart", "Base", blocks["Brains"]));
    }

    static GameObject Block(string name, string theme, Action<Transform> fill)
    {
        GameObject root = Host.NewPrefab(name);
        root.AddComponent<LevelBlock>();
        // The backdrop sprite is named block plus theme, for example "HoleNight".
        Sprite("Backdrop", root.transform, name + theme);
        fill(root.transform);
        return root;
    }

    /// <summary>
    /// Ground from 0 to width with the block's checkpoint; the block is as wide as its last ground.
    /// </summary>
    static void Start(Transform block, float width)
    {
        Ground(block, 0f, width);
        // The checkpoint sits at x 1, on the ground top, before any hole or obstacle in the block.
        Add<Checkpoint>("Checkpoint", block, 1f, 2f);
    }

    static void Ground(Transform block, float from, float to)
    {
        GameObject ground = Obj("Ground", block, from, 0f);
        ground.tag = "Ground";
        // Box takes a size and a centre: ground from 13 to 16 gets a collider 3 wide and 2 tall,
        // centred 1.5 along from x 13 and 1 up, so it covers y 0 to 2.
        Box(ground, to - from, 2f, (to - from) / 2f, 1f);
        // Overwrites the width on each call, so the block's width is the end of the ground laid
        // last.
        block.GetComponent<LevelBlock>().width = to;
    }

    public static List<LevelGroup> MainGroups()
    {
        return new List<LevelGroup>() {
            Group("Start", 0f, "Flat", "Brains"),
            Group("Easy", 40f, "Flat", "Brains", "BigBrain", "Crystals", "Hole", "Melons", "Chair", "Crate"),
            Group("Hard", 150f, "Brains", "BigBrain", "Hole", "WideHole", "Melons", "Crate", "Bomb", "Tennis", "Crane", "Glove") };
    }

    public static List<LevelGroup> BackgroundGroups()
    {
        return new List<LevelGroup>() { Group(null, 0f, "Background") };
    }

    static LevelGroup Group(string key, float distance, params string[] names)
    {
        // requireDistanceTravelled is the distance each group needs: 0 for Start, 40 for Easy, 150
        // for Hard.
        LevelGroup group = new LevelGroup() { groupKey = key, requireDistanceTravelled = distance };
        foreach (string name in names)
        {
            // Groups always name Base theme paths, so the Night blocks are registered but no group
            // here points at them.
            group.blockPaths.Add(Prefabs.BlockRoot + "Base/" + name);
        }
        return group;
    }
}
