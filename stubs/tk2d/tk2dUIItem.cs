// Stands in for 2D Toolkit's tk2dUIItem: a button that sends its method names to a target object
// when it is pressed.
using System.Reflection;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    public GameObject sendMessageTarget;
    public string SendMessageOnDownMethodName = "";
    public string SendMessageOnClickMethodName = "";

    /// <summary>
    /// What a tap on the button does: down, then click. A disabled item, or one whose object is
    /// inactive, ignores it.
    /// </summary>
    public void SimulateClick()
    {
        if (!enabled || !gameObject.activeInHierarchy)
        {
            return;
        }
        Send(SendMessageOnDownMethodName);
        Send(SendMessageOnClickMethodName);
    }

    private void Send(string methodName)
    {
        if (sendMessageTarget == null || string.IsNullOrEmpty(methodName))
        {
            return;
        }
        if (TakesItem(methodName))
        {
            sendMessageTarget.SendMessage(methodName, this);
        }
        else
        {
            sendMessageTarget.SendMessage(methodName);
        }
    }

    private bool TakesItem(string methodName)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        foreach (MonoBehaviour behaviour in sendMessageTarget.GetComponents<MonoBehaviour>())
        {
            for (System.Type type = behaviour.GetType(); type != null; type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(flags))
                {
                    ParameterInfo[] parameters = method.GetParameters();
                    if (method.Name == methodName && parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(typeof(tk2dUIItem)))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
}
