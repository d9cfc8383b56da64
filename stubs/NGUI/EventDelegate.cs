// Stand-in for NGUI's EventDelegate (UI kit): a method of a script, named in the scene, that a UI
// event calls.
using System;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public MonoBehaviour target;
    public string methodName;

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    public void Execute()
    {
        if (target != null) target.SendMessage(methodName);
    }
}
