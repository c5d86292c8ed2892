// Stands in for iTween's iTweenEvent: a named tween on an object; playing it marks it played and
// logs it, and nothing moves.
using UnityEngine;

public class iTweenEvent : MonoBehaviour
{
    public string tweenName = "";
    public bool played;

    public static iTweenEvent GetEvent(GameObject obj, string name)
    {
        foreach (iTweenEvent tweenEvent in obj.GetComponents<iTweenEvent>())
        {
            if (tweenEvent.tweenName == name)
            {
                return tweenEvent;
            }
        }
        return null;
    }

    public void Play()
    {
        played = true;
        Debug.Log("iTweenEvent: play " + tweenName + " on " + gameObject.name);
    }
}
