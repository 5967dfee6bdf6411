/*
 * Shows Unity log output on screen in debug builds when loggerEnabled is set. The registered log
 * callback feeds a queue that keeps only the newest five messages. OnGUI draws the static
 * persistent messages in blue first, then the queued ones coloured by log type, stacking them down
 * the screen. OnDisable clears both lists and unregisters the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DebugLogger : MonoBehaviour
{
	private const int MESSAGES_TO_DISPLAY = 5;
	/// <summary>
	/// Static, so it is shared by every instance and survives instance destruction until some
	/// OnDisable clears it.
	/// </summary>
	private static List<string> persistentMessages = new List<string>();
	private Queue<DebugMessage> messages = new Queue<DebugMessage>(MESSAGES_TO_DISPLAY);
	public bool loggerEnabled = false;
    
    void OnEnable()
    {
		// Runs before registration, so a disabled or release-build logger removes itself without
		// ever hooking the log.
		if (loggerEnabled == false || Debug.isDebugBuild == false)
		{
			Destroy(gameObject);
			return;
		}

		Application.RegisterLogCallback(HandleLog);
    }
    
	void OnDisable()
	{
		// Clears the shared static list too, so messages added through AddPersistentMessage are
		// lost whenever any logger disables.
		persistentMessages.Clear();
		messages.Clear();
		Application.RegisterLogCallback(null);
	}

	public static void AddPersistentMessage(string message)
	{
		persistentMessages.Add(message);
	}
	
    void HandleLog(string logString, string stackTrace, LogType type)
    {
		AddMessage(logString, stackTrace, type);
    }
    
    void AddMessage(string logString, string stackTrace, LogType type)
    {            
        // Evicts the oldest entry first, e.g. the sixth message pushes out the first.
        if (messages.Count >= MESSAGES_TO_DISPLAY)
        {
            messages.Dequeue();
        }
        
        DebugMessage message = new DebugMessage(logString, stackTrace, type);
        messages.Enqueue(message);
    }
    
    void OnGUI()
    {
		// Drawing only on Repaint events avoids repeating the label pass for layout and input
		// events.
		if (Event.current.type != EventType.Repaint)
		{
			return;
		}

		float y = 0;

		foreach (string message in persistentMessages)
		{
			GUI.contentColor = Color.blue;
			// Height is measured at full screen width so wrapped text takes its real height and
			// the next label starts below it.
			float messageHeight = GUI.skin.label.CalcHeight(new GUIContent(message), Screen.width);
			GUI.Label(new Rect(0, y, Screen.width, messageHeight), message);
			y += messageHeight;
		}
		
		foreach (DebugMessage message in messages)
		{
			
			// Log types not listed in the switch keep this fully transparent colour and so draw
			// invisibly.
			Color color = Color.clear;
	    	switch (message.type)
			{
				case LogType.Log:
				{
					color = Color.black;
					break;
				}
				case LogType.Error:
				case LogType.Exception:
				case LogType.Assert:
				{
					color = Color.red;
					break;
				}
				case LogType.Warning:
				{
					color = Color.yellow;
					break;
				}
			}

			GUI.contentColor = color;
			float messageHeight = GUI.skin.label.CalcHeight(new GUIContent(message.logString), Screen.width);
			GUI.Label(new Rect(0, y, Screen.width, messageHeight), message.logString);
			y += messageHeight;
		}
    }
}
