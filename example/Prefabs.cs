/*
 * Creates every prefab the game needs through Host.NewPrefab and the Build helpers. It keeps some
 * in static fields and registers the path-loaded ones with Host.RegisterResource. Register fixes
 * the order: effects come first because brains, obstacles and the bomb copy references to them,
 * and collectibles come before LevelBlocks.Register, whose fills read the private prefab fields.
 * Players, pogos and accessories come from the app config lists, so the set and their paths follow
 * the config. The level-piece methods at the end serve LevelBlocks, each placing a piece at x
 * along a block on the ground top at y 2.
 */
using UnityEngine;
using static Build;

/// <summary>
/// The prefabs the game loads by resource path (players, pogos, accessories, level blocks) or holds
/// in fields (brain, heart, store tiles, checkpoint indicator, effects). Art is blank.
/// </summary>
public static class Prefabs
{
    /// <summary>
    /// Read directly by MainMenus and other callers, so they must be set by Register before the UI
    /// is built.
    /// </summary>
    public static GameObject Heart, CheckpointIndicator, StoreTile, StoreTilePowerup, BoxBreak;

    /// <summary>
    /// Set in Collectibles and Effects and read by the level-piece methods; they stay null until
    /// Register has run.
    /// </summary>
    static GameObject brain, bigBrain, crystal, melonSmash;
    static Rigidbody tennisBall;
    static ParticleSystem brainPop, explosion, impact;

    public const string BlockRoot = "Prefabs/LevelBlocks/";
    public const string HeadstartPath = BlockRoot + "Headstart";
    /// <summary>
    /// Each theme gets a full set of level blocks under BlockRoot.
    /// </summary>
    public static readonly string[] Themes = { "Base", "Night" };

    /// <summary>
    /// The layer of triggers only the player sets off (brains, crystals, the bomb's fuse): the
    /// player's own rays skip it and the world's bodies do not touch it.
    /// </summary>
    const string PlayerOnly = "PlayerIgnoreCollision";

    public static void Register()
    {
        // Effects first: Brain stores brainPop, and the obstacle pieces read impact, explosion and
        // melonSmash.
        Effects();
        Heart = Host.NewPrefab("Heart");
        Sprite("Sprite", Heart.transform, "HeartIcon");
        CheckpointIndicator = Host.NewPrefab("CheckpointIndicator");
        // The indicator carries an iTweenEvent whose tween name is "Hide".
        CheckpointIndicator.AddComponent<iTweenEvent>().tweenName = "Hide";
        Sprite("Flag", CheckpointIndicator.transform, "CheckpointFlag");
        StoreTile = Tile("StoreTile").gameObject;
        PowerupTile();
        Collectibles();
        Unlockables();
        LevelBlocks.Register();
    }

    static void Effects()
    {
        brainPop = Effect("BrainPop");
        explosion = Effect("Explosion", 1.5f);
        impact = Effect("Impact", 0.5f);
        BoxBreak = Effect("BoxBreak").gameObject;
        melonSmash = Effect("Melon_Smash").gameObject;
    }

    static StoreItemTile Tile(string name, bool powerup = false)
    {
        GameObject root = Host.NewPrefab(name);
        root.AddComponent<tk2dUILayout>();
        // The powerup variant adds StoreItemTilePowerup in place of StoreItemTile; PowerupTile
        // casts the result back to reach its extra field.
        StoreItemTile tile = powerup ? root.AddComponent<StoreItemTilePowerup>() : root.AddComponent<StoreItemTile>();
        tile.buttonSprite = Sprite("Icon", root.transform, "");
        tile.highlightSprite = Sprite("Highlight", root.transform, "TileHighlight");
        return tile;
    }

    static void PowerupTile()
    {
        StoreItemTilePowerup tile = (StoreItemTilePowerup)Tile("StoreTilePowerup", true);
        tile.quantityText = Text("Owned", tile.transform);
        StoreTilePowerup = tile.gameObject;
    }

    static void Collectibles()
    {
        brain = Brain("Brain", false);
        bigBrain = Brain("BigBrain", true);

        crystal = Host.NewPrefab("Crystal");
        Layer(crystal, PlayerOnly);
        crystal.AddComponent<LevelCollectibleCristals>();
        crystal.AddComponent<MeshRenderer>();
        // The crystal's trigger is 1 wide and 6 tall, centred 3 up, so it spans 0 to 6 above its
        // spawn.
        Box(crystal, 1f, 6f, 0f, 3f, true);

        GameObject ball = Host.NewPrefab("TennisBall");
        ball.AddComponent<MeshRenderer>();
        Box(ball, 0.3f, 0.3f, 0f, 0f);
        // Kept as the Rigidbody itself, because TennisMachine takes the body as the thing it
        // shoots.
        tennisBall = Body(ball, false);
        ball.AddComponent<AddSmallExplosionForce>();
    }

    /// <summary>
    /// A brain's trigger is a tall column above the ground, so a passing player always takes it.
    /// </summary>
    static GameObject Brain(string name, bool big)
    {
        GameObject go = Host.NewPrefab(name);
        Layer(go, PlayerOnly);
        CollectibleItem item = go.AddComponent<CollectibleItem>();
        item.isBigBrain = big;
        item.particleEffect = brainPop;
        go.AddComponent<MeshRenderer>();
        // An 8-tall trigger centred 4 up spans 0 to 8 above the spawn point.
        Box(go, 1f, 8f, 0f, 4f, true);
        return go;
    }

    // ---- players, pogos, accessories (ids and prefab names from the app config) ----

    static void Unlockables()
    {
        // A missing config list gives an empty array, so nothing is registered for it.
        foreach (Config pogo in AppConfig.Get<Config[]>("Unlockables.Pogos", new Config[0]))
        {
            string prefabName = pogo.Get<string>("Prefab");
            Host.RegisterResource("Prefabs/Unlockables/Pogos/" + prefabName, Pogo(prefabName));
        }
        foreach (Config player in AppConfig.Get<Config[]>("Unlockables.Players", new Config[0]))
        {
            string id = player.Get<string>("Id");
            string prefabName = player.Get<string>("Prefab");
            // Each player id gets its own folder, and its accessories are registered beneath it.
            string folder = "Prefabs/Unlockables/Players/" + id + "/";
            Host.RegisterResource(folder + prefabName, Player(prefabName));
            // Every accessory is registered again under each player's folder. Accessories whose
            // PrefabName is null are skipped.
            foreach (Config config in AppConfig.Get<Config[]>("Unlockables.Accessories", new Config[0]))
            {
                UnlockableAccessory accessory = new UnlockableAccessory(config);
                if (accessory.PrefabName != null)
                {
                    // Eyeware goes to "Googles", Backpack to "BackPacks", and every other slot to
                    // "Hats".
                    string path = accessory.Slot == AccessorySlot.Eyeware ? "Googles" : accessory.Slot == AccessorySlot.Backpack ? "BackPacks" : "Hats";
                    Host.RegisterResource(folder + "Accessories/" + path + "/" + accessory.PrefabName, Accessory(accessory.PrefabName, accessory.Slot));
                }
            }
        }
    }

    /// <summary>
    /// The player's root is the pogo's foot; the body parts sit a metre and more above it (clear of
    /// melons and buttons when landing beside them) on the PlayerCollidable layer, as kinematic
    /// bodies that turn into a ragdoll on a crash.
    /// </summary>
    static GameObject Player(string name)
    {
        GameObject root = Host.NewPrefab(name);
        Layer(root, "PlayerCollidable");
        Player player = root.AddComponent<Player>();
        player.speedAccelerationCurve = Linear();
        // No pull of its own until the lean is past maxTilt (a quarter of the curve's range).
        player.tiltAccelerationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, 0f), new Keyframe(1f, 0.05f));
        // The ground sensor sits half a unit above the root, that is, above the foot.
        player.groundSensorOffset = new Vector3(0f, 0.5f, 0f);

        // Part takes x, y, width and height from the root. The torso, centred at 2.4 with height
        // 1.2, spans 1.8 to 3.0; the head at 3.4 with height 0.8 spans 3.0 to 3.8, so the two
        // meet.
        player.torso = Part("Torso", root.transform, 0f, 2.4f, 0.8f, 1.2f);
        Rigidbody head = Part("Head", root.transform, 0f, 3.4f, 0.8f, 0.8f);
        // The neck hinge joins the head to the torso; its crash settings give it a break force of
        // 50.
        HingeJoint neck = head.gameObject.AddComponent<HingeJoint>();
        neck.connectedBody = player.torso;
        head.gameObject.AddComponent<CrashSettingsHingeJoint>().BreakForce = 50f;
        player.playerHead = head.gameObject.AddComponent<PlayerHead>();
        tk2dSpriteAnimator face = Sprite("Face", head.transform, name + "Face").gameObject.AddComponent<tk2dSpriteAnimator>();
        // Each clip plays once through the given number of frames; the groups below pick clips by
        // these names.
        face.clips = new[] { AnimClip("Idle1", 2), AnimClip("Idle2", 3), AnimClip("OverTilt", 2), AnimClip("Crash", 4), AnimClip("LandInHole", 4) };
        // The idle and overtilt groups are continuous; the crash and land-in-hole groups are not.
        player.idleHeadAnimations = Group(true, "Idle1", "Idle2");
        player.overTiltHeadAnimations = Group(true, "OverTilt");
        player.crashHeadAnimations = Group(false, "Crash");
        player.landInHoleHeadAnimations = Group(false, "LandInHole");
        player.hatSpawnPoint = SpawnPoint<AccessorySpawnPoint>("HatSpawn", head.transform, 0f, 0.5f);
        player.eyewareSpawnPoint = SpawnPoint<AccessorySpawnPoint>("EyewareSpawn", head.transform, 0.3f, 0f);

        player.leftHand = Part("LeftHand", root.transform, -0.2f, 2f, 0.2f, 0.2f);
        player.rightHand = Part("RightHand", root.transform, 0.2f, 2f, 0.2f, 0.2f);
        player.leftFoot = Part("LeftFoot", root.transform, -0.15f, 1.2f, 0.2f, 0.2f);
        player.rightFoot = Part("RightFoot", root.transform, 0.15f, 1.2f, 0.2f, 0.2f);
        player.ass = Part("Ass", root.transform, 0f, 1.6f, 0.5f, 0.3f);
        // The pogo spawns at the root's origin, the foot.
        player.pogoSpawnPoint = SpawnPoint<SpawnPoint>("PogoSpawn", root.transform, 0f, 0f);
        player.backpackSpawnPoint = SpawnPoint<AccessorySpawnPoint>("BackpackSpawn", root.transform, -0.5f, 2.4f);
        // The backpack point sits behind the torso, at (-0.5, 2.4), and is flagged as the backpack
        // slot.
        player.backpackSpawnPoint.isBackPack = true;
        return root;
    }

    static Rigidbody Part(string name, Transform parent, float x, float y, float width, float height)
    {
        GameObject go = Obj(name, parent, x, y);
        Sprite("Sprite", go.transform, name);
        Box(go, width, height, 0f, 0f);
        go.AddComponent<PlayerSubobjectCollisionNotifier>();
        go.AddComponent<CrashSettingsRigidBody>();
        go.AddComponent<CrashSettingsCollider>().ColliderEnabled = true;
        // Body adds the Rigidbody that the player's part fields hold.
        return Body(go);
    }

    public static T SpawnPoint<T>(string name, Transform parent, float x, float y) where T : SpawnPoint
    {
        T point = Add<T>(name, parent, x, y);
        // Spawn points made here do not spawn on start.
        point.spawnOnStart = false;
        return point;
    }

    static tk2dSpriteAnimationClip AnimClip(string name, int frames)
    {
        // Frames run from 0 to n - 1, so AnimClip("Crash", 4) plays frames 0, 1, 2, 3 once.
        tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip() { name = name, wrapMode = tk2dSpriteAnimationClip.WrapMode.Once };
        clip.frames = new int[frames];
        for (int i = 0; i < frames; i++)
        {
            clip.frames[i] = i;
        }
        return clip;
    }

    static HeadAnimationGroup Group(bool continuous, params string[] clips)
    {
        HeadAnimationGroup group = new HeadAnimationGroup() { continuous = continuous };
        foreach (string clip in clips)
        {
            group.animations.Add(new HeadAnimation() { animationClipName = clip });
        }
        return group;
    }

    static GameObject Pogo(string name)
    {
        GameObject root = Host.NewPrefab(name);
        // Uses the same layer name that PlayerOnly holds.
        Layer(root, "PlayerIgnoreCollision");
        Pogo pogo = root.AddComponent<Pogo>();
        GameObject body = Obj("PogoBody", root.transform, 0f, 0.9f);
        Sprite("Sprite", body.transform, name);
        // The pogo body sits 0.9 above the root, and the Pogo component keeps its GameObject.
        pogo.pogoBody = Body(body).gameObject;
        return root;
    }

    static GameObject Accessory(string name, AccessorySlot slot)
    {
        GameObject root = Host.NewPrefab(name);
        Layer(root, "PlayerIgnoreCollision");
        root.AddComponent<Accessory>().slot = slot;
        // Backpacks also get BackPack on top of the Accessory component.
        if (slot == AccessorySlot.Backpack)
        {
            root.AddComponent<BackPack>();
        }
        Sprite("Sprite", root.transform, name);
        return root;
    }

    // ---- level pieces used by LevelBlocks ----

    public static void BrainSpawn(Transform block, float x, bool big = false)
    {
        // Added with Add, not SpawnPoint, so spawnOnStart keeps the component's default.
        Add<CollectibleItemSpawnPoint>("BrainSpawn", block, x, 2f).prefab = big ? bigBrain : brain;
    }

    public static void CrystalSpawn(Transform block, float x)
    {
        // Goes through SpawnPoint, which clears spawnOnStart.
        SpawnPoint<CrystalSpawnPoint>("CrystalSpawn", block, x, 2f).prefab = crystal;
    }

    public static GameObstacle Obstacle(string name, Transform block, float x, float width, float height)
    {
        GameObject go = Obj(name, block, x, 2f);
        Sprite("Sprite", go.transform, name);
        go.AddComponent<MeshRenderer>();
        // The box's corner is at the object: a 1.5 by 2 crate is centred at (0.75, 1), so it spans
        // x to x + 1.5 and y 2 to 4 in the block.
        Box(go, width, height, width / 2f, height / 2f);
        GameObstacle obstacle = go.AddComponent<GameObstacle>();
        // The hit sound clip is the obstacle's name plus "Hit", for example "CrateHit".
        obstacle.impactAudio = Clip(name + "Hit");
        obstacle.impactParticleEffect = impact.gameObject;
        return obstacle;
    }

    public static void Melon(Transform block, float x)
    {
        GameObstacle melon = Obstacle("Melon", block, x, 1f, 1f);
        // A melon is an obstacle that breaks when hit with the pogo, with its own effect and
        // sound.
        melon.isDestructable = true;
        melon.smashWithPogo = true;
        melon.smashedParticleEffect = melonSmash;
        melon.smashAudio = Clip("MelonSmash");
    }

    public static void Bomb(Transform block, float x)
    {
        GameObject go = Obj("Bomb", block, x, 2f);
        Layer(go, PlayerOnly);
        Sprite("Sprite", go.transform, "Bomb");
        go.AddComponent<MeshRenderer>();
        // The fuse is a trigger reaching well above the bomb: only a high jump clears it.
        Box(go, 1f, 4f, 0.5f, 2f, true);
        LevelBomb bomb = go.AddComponent<LevelBomb>();
        bomb.explosionSound = Clip("Explosion1");
        bomb.explosionEffect = explosion.gameObject;
    }

    public static void Chair(Transform block, float x)
    {
        GameObject go = Obj("Chair", block, x, 2f);
        Sprite("Sprite", go.transform, "Chair");
        go.AddComponent<MeshRenderer>();
        go.AddComponent<Animation>();
        Box(go, 3f, 1f, 1.5f, 0.5f);
        // LevelChair receives the squeak clip through its schirSound field.
        go.AddComponent<LevelChair>().schirSound = Clip("ChairSqueak");
    }

    /// <summary>
    /// A wide red (or green) button on the ground that sends its message to the listener once.
    /// </summary>
    public static void PressButton(Transform block, float x, GameObject listener, string message, bool green)
    {
        GameObject go = Obj(green ? "GreenButton" : "RedButton", block, x, 2f);
        // Both colours share the "RedButton" tag; isGreenButton below tells them apart.
        go.tag = "RedButton";
        go.AddComponent<tk2dSprite>().spriteId = 40;
        // A 6 by 0.4 box centred at (3, 0.2) lies flat on the ground from x to x + 6.
        Box(go, 6f, 0.4f, 3f, 0.2f);
        LevelRedButton button = go.AddComponent<LevelRedButton>();
        button.soundToPlay = Clip("ButtonClick");
        button.messageListener = listener;
        button.messageToSend = message;
        button.isGreenButton = green;
    }

    public static GameObject TennisMachine(Transform block, float x)
    {
        GameObject go = Obj("TennisMachine", block, x, 2f);
        Sprite("Sprite", go.transform, "TennisMachine");
        Box(go, 1.5f, 2f, 0.75f, 1f);
        TennisMachine machine = go.AddComponent<TennisMachine>();
        // The muzzle is a child object at (-0.2, 1.5) on the machine.
        machine.targerWhereToShoot = Obj("Muzzle", go.transform, -0.2f, 1.5f);
        machine.whatToShoot = tennisBall;
        machine.tennisBallVelocity = 600f;
        // With these values the machine is set to shoot three balls at 600, starting after 0.5
        // with 0.5 between shots.
        machine.howManyToShoot = 3;
        machine.delayBeforeFirstShoot = 0.5f;
        machine.shootInterval = 0.5f;
        machine.playSoundOnShoot = Clip("TennisShot");
        return go;
    }

    public static GameObject Crane(Transform block, float x)
    {
        // The beam starts at y 14, high above the ground top at 2.
        GameObject go = Obj("CraneBeam", block, x, 14f);
        Sprite("Sprite", go.transform, "CraneBeam");
        go.AddComponent<MeshRenderer>();
        Box(go, 4f, 0.5f, 2f, 0.25f);
        Body(go);
        HingeJoint hook = go.AddComponent<HingeJoint>();
        go.AddComponent<LevelCraneMetalBeam>();
        LevelMovingObjects moving = go.AddComponent<LevelMovingObjects>();
        // The beam's hinge is what the moving-objects component starts.
        moving.objectToStart = hook;
        moving.startAudio = Clip("CraneStart", 0.4f);
        moving.loopAudio = Clip("CraneLoop", 1f);
        moving.endAudio = Clip("CraneStop", 0.4f);
        return go;
    }

    public static GameObject BoxingGlove(Transform block, float x)
    {
        GameObject go = Obj("BoxingGlove", block, x, 4f);
        Sprite("Sprite", go.transform, "BoxingGlove");
        // The glove and its rod each carry an iTweenEvent with a named tween; BoxingClove keeps
        // the rod.
        go.AddComponent<iTweenEvent>().tweenName = "BoxingCloveStart";
        GameObject rod = Obj("Rod", go.transform, 1f, 0f);
        rod.AddComponent<iTweenEvent>().tweenName = "ScaleRod";
        go.AddComponent<BoxingClove>().boxRod = rod;
        return go;
    }
}
