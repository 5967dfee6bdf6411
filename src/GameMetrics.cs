using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The analytics session. Nothing leaves the device: each event is logged and kept in SentEvents,
/// as "name" or "name {key=value, ...}", for the host to print.
/// </summary>
public class GameMetrics
{
	public static readonly List<string> SentEvents = new List<string>();
	
	private static bool initialised;
	
	public static void Initialise()
	{
		if (initialised) {
			return;
		}
		initialised = true;
		Debug.Log("GameMetrics: session started");
	}
	
	/// <summary>
	/// keyValues alternate key and value; an odd one out is sent as a key with an empty value.
	/// </summary>
	public static void SendEvent(string eventName, params string[] keyValues)
	{
		if (!initialised) {
			Debug.LogWarning("GameMetrics: event sent before Initialise: " + eventName);
		}
		
		StringBuilder entry = new StringBuilder(eventName);
		if (keyValues != null && keyValues.Length > 0) {
			entry.Append(" {");
			for (int i = 0; i < keyValues.Length; i += 2) {
				if (i > 0) {
					entry.Append(", ");
				}
				entry.Append(keyValues[i]).Append('=').Append(i + 1 < keyValues.Length ? keyValues[i + 1] : string.Empty);
			}
			entry.Append('}');
		}
		
		SentEvents.Add(entry.ToString());
		Debug.Log("GameMetrics: " + entry);
	}
}
