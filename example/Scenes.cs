using System.Collections.Generic;
using Cydalor.Core.Ads;
using Cydalor.Core.Analytics;
using Cydalor.Core.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Build;

/// <summary>
/// The "Boot", "Main" and "AdTester" scenes, built in code as their scene files would hold them.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Half the width of the camera's view: 1280x720 at an orthographic size of 10.
    /// </summary>
    const float kHalfViewWidth = 10f * 16f / 9f;

    public static void Register()
    {
        // The project's layer collision matrix: the player's own parts never hit each other.
        int collidable = LayerMask.NameToLayer("PlayerCollidable");
        Physics.IgnoreLayerCollision(collidable, collidable);

        Host.RegisterScene("Boot", BootScene);
        Host.RegisterScene("Main", MainScene);
        Host.RegisterScene("AdTester", AdTesterScene);
    }

    /// <summary>
    /// The SceneManager object with the app's singletons, kept across loads. Boot holds it; a scene
    /// started on its own (as from the editor) gets it too, so its flow can send the app to Boot.
    /// There is only ever one.
    /// </summary>
    static void Services()
    {
        if (SceneManager.Main != null)
        {
            return;
        }
        GameObject services = new GameObject("SceneManager");
        services.AddComponent<SceneManager>();
        services.AddComponent<AdManager>();
        services.AddComponent<Analytics>();
        services.AddComponent<Platform>();
        services.AddComponent<SocialGameServices>();
        services.AddComponent<PurchaseManager>();
        UnityEngine.Object.DontDestroyOnLoad(services);
    }

    static void BootScene()
    {
        Services();
        Add<BootFlow>("BootFlow");

        SplashScreenManager splashes = Add<SplashScreenManager>("SplashScreenManager");
        SplashScreen splash = Add<SplashScreen>("SplashScreen", splashes.transform);
        Sprite("Logo", splash.transform, "SplashLogo");
        splash.progressBar = Add<tk2dUIProgressBar>("ProgressBar", splash.transform, 0f, -3f);
        splash.loadingText = Text("LoadingText", splash.transform, "Loading...", 0f, -4f);
        splash.loadingText.color = new Color(1f, 1f, 1f, 0f);
        splashes.splashScreens.Add(splash);
    }

    static void MainScene()
    {
        Services();
        Camera camera = Add<Camera>("Main Camera");
        camera.gameObject.tag = "MainCamera";
        camera.orthographic = true;
        camera.orthographicSize = 10f;
        camera.transform.position = new Vector3(kHalfViewWidth, 8f, -10f);
        camera.gameObject.AddComponent<CameraFollow>();

        Add<AppFlow>("AppFlow");

        // The panners wake before the GameManager, which hooks the main panner's block events.
        LevelPanner main = Panner("LevelPanner", true, 1f, 0f, LevelBlocks.MainGroups(), Prefabs.HeadstartPath);
        LevelPanner background = Panner("BackgroundPanner", false, 0.5f, 10f, LevelBlocks.BackgroundGroups(), null);

        PlayerControllerButtons controller = Add<PlayerControllerButtons>("PlayerController");
        controller.pressureCurve = Linear();

        GameManager game = Add<GameManager>("GameManager");
        game.gameObject.AddComponent<CheckpointManager>().checkpointIndicatorPrefab = Prefabs.CheckpointIndicator;
        game.playerController = controller;
        game.playerSpawnPoint = Prefabs.SpawnPoint<SpawnPoint>("PlayerSpawnPoint", null, 9f, 20f);
        game.levelThemes = new LevelTheme[Prefabs.Themes.Length];
        for (int i = 0; i < Prefabs.Themes.Length; i++)
        {
            game.levelThemes[i] = new LevelTheme() { level = Prefabs.Themes[i], background = Prefabs.Themes[i] };
        }
        Set(game, "randomizeTheme", true);
        Set(game, "pannerMain", main);
        Set(game, "pannerBackground", background);

        GameObject events = new GameObject("EventSystem");
        events.AddComponent<EventSystem>();
        events.AddComponent<InputModule>();

        Obj("Level_Balance", null, 2f, 17f);

        MainMenus.Build();

        TestAd testAd = Add<TestAd>("TestAd", null, 30f, 17f);
        Button(testAd, "LoadScene", testAd.transform, "Ad tester");
    }

    static LevelPanner Panner(string name, bool isMain, float speed, float z, List<LevelGroup> groups, string headstartPath)
    {
        LevelPanner panner = Add<LevelPanner>(name);
        panner.transform.position = new Vector3(0f, 0f, z);
        panner.isMainPanner = isMain;
        panner.speedMutliplier = speed;
        panner.levelGroups = groups;
        panner.levelThemes = new List<string>(Prefabs.Themes);
        panner.headstartPath = headstartPath;
        return panner;
    }

    static void AdTesterScene()
    {
        Services();
        Add<AppFlow>("AppFlow");

        TestAd testAd = Add<TestAd>("TestAd");
        Text log = Add<Text>("Log", testAd.transform, 0f, 4f);
        Dropdown types = Add<Dropdown>("AdType", testAd.transform, 0f, 2f);
        types.value = 1;
        Set(testAd, "logTxt", log);
        Set(testAd, "typeDrop", types);

        Button(testAd, "PreloadInterstitial", testAd.transform, "Preload");
        Button(testAd, "TestInterstitial", testAd.transform, "Show");
        Button(testAd, "BackToMain", testAd.transform, "Back");
    }
}
