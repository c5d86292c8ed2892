using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Manages the transition between scenes. This should be defined in a Singleton
/// GameObject in your boot scene. SceneManager allows for occasional use of the
/// single Editor Play scene.
/// </summary>
public class SceneManager : SingletonBehaviour<SceneManager>
{
    private Dictionary<string, object> mAdditionalData;
    private string comingFromScene;

    /// <summary>
    /// The current Scene metadata.
    /// </summary>
    private Scene currentScene;

    protected override void Awake()
    {
        // Keeps the manager, and with it the previous-scene id and scene arguments, alive across
        // level loads.
        DontDestroyOnLoad(this.gameObject);
    }

	/// <summary>
    /// 跳转到指定的场景中，场景的名称必须在Build Settings中标记为Included in Build。
    /// </summary>
    /// <returns>The to scene.</returns>
    /// <param name="scene">Scene.</param>
    public void GoToScene(string scene)
    {
        // Before any flow has registered, there is no current scene, so the previous-scene id is
        // left unchanged.
        if (this.CurrentScene() != null) // What if the user changes scenes during initialization?? (e.g. quits to menu)
        {
            this.comingFromScene = this.CurrentScene().Name;
        }
        // Loads the scene by name. The scene must be included in the build settings.
        UnityEngine.Application.LoadLevel(scene);
    }

    /// <summary>
    /// Gos to scene with additional data.
    /// </summary>
    /// <returns>The to scene.</returns>
    /// <param name="scene">Scene.</param>
    public void GoToScene(string scene, Dictionary<string, object> additionalData)
    {
        // Arguments are kept until the next call with data; a plain GoToScene leaves the old
        // arguments in place.
        this.mAdditionalData = additionalData;
        this.GoToScene(scene);
    }

    /// <summary>
    /// Reloads the current scene.
    /// </summary>
    public void ReloadCurrentScene()
    {
        // Throws if no flow has registered a scene yet.
        this.GoToScene(CurrentScene().Name);
    }

    /// <summary>
    /// Reloads the current scene.
    /// </summary>
    public void ReloadCurrentScene(Dictionary<string, object> additionalData)
    {
        this.GoToScene(CurrentScene().Name, additionalData);
    }

    /// <summary>
    /// Gets the current scene.
    /// </summary>
    /// <returns>The scene.</returns>
    public Scene CurrentScene()
    {
        return currentScene;
    }

    /// <summary>
    /// The scene id of the last scene that was in use
    /// </summary>
    /// <returns>The scene ID</returns>
    public string PreviousSceneId()
    {
        return this.comingFromScene;
    }

    /// <summary>
    /// Gets the scene arguments.
    /// </summary>
    /// <returns>The scene arguments.</returns>
    public Dictionary<string, object> GetSceneArguments()
    {
        return mAdditionalData;
    }

    /// <summary>
    /// Callback called by app flows.
    /// </summary>
    /// <param name="flow">Flow.</param>
    public void OnSceneWasLoaded(AppFlow flow)
    {
        // Create a new Scene object
        this.currentScene = new Scene(Application.loadedLevelName, flow);
    }

    /// <summary>
    /// Callback called by app flows.
    /// </summary>
    /// <param name="flow">Flow.</param>
    public void OnSceneWasUnloaded(AppFlow flow)
    {
    }
}
