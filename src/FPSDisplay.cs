/*
 * Shows a smoothed frame rate under a running log of every message Unity reports while the
 * component is enabled. Update keeps the average frame time, HandleLog rebuilds the log text, and
 * OnGUI draws both each GUI pass.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class FPSDisplay : MonoBehaviour
{
    Queue myLogQueue = new Queue();
    string myLog;
    float deltaTime = 0.0f;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Exponential moving average with factor 0.1: each frame closes a tenth of the gap, so
        // steady 0.02 s frames settle near 0.02 and show 50 fps.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
    }

    void OnEnable() { Application.logMessageReceived += HandleLog; }
    void OnDisable() { Application.logMessageReceived -= HandleLog; }
    void HandleLog(string logString, string stackTrace, LogType type)
    {
        myLog = logString;
        string newString = "\n [" + type + "] : " + myLog;
        myLogQueue.Enqueue(newString);
        if (type == LogType.Exception)
        {
            // Exceptions add their stack trace as a second queue entry.
            newString = "\n" + stackTrace;
            myLogQueue.Enqueue(newString);
        }
        myLog = string.Empty;
        // Nothing is removed from the queue, so the text is rebuilt from every message since
        // enabling.
        foreach (string queuedLog in myLogQueue)
        {
            myLog += queuedLog;
        }
    }

    void OnGUI()
    {
        float fps = 1.0f / deltaTime;
        string text = myLog + "\n" + string.Format("{0:0.} fps", fps);
        GUILayout.Label(text);
    }
}
