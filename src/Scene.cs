using Cydalor.Core.Utility;

/// <summary>
/// Defines a scene for the SceneManager. Scenes hold their flow and a
/// dictionary of variables on top of the scene name.
/// </summary>
public class Scene
{
    /// <summary>
    /// The name must match the Scene name as given in the EditorBuildSetting
    /// </summary>
    public string Name;

    /// <summary>
    /// The flow is the 'controller' for the scene. The flow must have a public
    /// facing reference to any visuals or content must display within the scene.
    /// Keep in mind that the Flow will live in the scene, but not across it.
    /// </summary>
    public AppFlow Flow;

    /// <summary>
    /// Holds per-scene variables, created fresh with each Scene, so they do not survive a scene
    /// change.
    /// </summary>
    private VarDictionary mVarDictionary;

    public Scene(string aName, AppFlow aFlow)
    {
        Name = aName;
        Flow = aFlow;
        mVarDictionary = new VarDictionary();
    }

    public T GetVar<T>(string key)
    {
        return mVarDictionary.GetVar<T>(key);
    }

    public void SetVar<T>(string key, T value)
    {
        mVarDictionary.SetVar<T>(key, value);
    }
}
