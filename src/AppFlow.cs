using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// App flow is a single scene's controller. It persists across scene loads.
/// </summary>
public class AppFlow : Cydalor.Core.CoreBehaviour
{
    /// <summary>
    /// Static, so it keeps its value across scene loads; it is set once any flow awakes while Boot
    /// is the current scene.
    /// </summary>
    public static bool initializedApp = false;

    protected override void Awake()
    {
        base.Awake();
        
        // The scene must be registered first, because the check below reads the current scene's
        // name.
        SceneManager.Main.OnSceneWasLoaded(this);

        // If running in editor in a scene other than boot, reload app from Boot
        // NOTE: If building for device, Boot scene must be first scene in build, I/E Load Level 0
        if (!initializedApp && SceneManager.Main.CurrentScene().Name != "Boot")
        {
            Logger.Log("Beginning from flow other than Boot. Reinitializing App.");
            // Starting outside Boot forces a reload of Boot, so the app always initializes through
            // it.
            SceneManager.Main.GoToScene("Boot");
        }
        else
        {
            initializedApp = true;
        }
    }

    /// <summary>
    /// This may or may not get called in the Editor depending on Play options
    /// </summary>
    protected virtual void OnLevelWasLoaded(int levelId)
    {
        OnEnteredScene(SceneManager.Main.PreviousSceneId(), SceneManager.Main.GetSceneArguments());
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        SceneManager.Main.OnSceneWasUnloaded(this);

        // Flows destroyed before the app has initialized do not get an exit callback.
        if (initializedApp)
        {
            OnExitedScene();
        }
    }

    /// <summary>
    /// Called after the app flow has initialized the scene, this and OnLevelLoaded
    /// are the entry point to every scene's context.
    /// </summary>
    public virtual void OnEnteredScene(string comingFrom, Dictionary<string, object> additionalData)
    {
    }

    /// <summary>
    /// This should get called due to OnDestroy, but it's an extra safeguard
    /// </summary>
    public virtual void OnExitedScene()
    {
    }
}
