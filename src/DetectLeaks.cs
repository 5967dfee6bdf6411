/*
 * In debug builds, on every GUI event, counts all loaded objects by runtime type name and lists
 * the counts from largest to smallest.
 */
using UnityEngine;
using System.Collections.Generic;

public class DetectLeaks : MonoBehaviour {

	void OnGUI () {

		if (Debug.isDebugBuild)
		{
			// Runs on every OnGUI call, so its cost grows with the number of loaded objects.
			Object[] objects = FindObjectsOfType(typeof(Object));
			Dictionary<string, int> dictionary = new Dictionary<string, int>();
			
			foreach( Object obj in objects )
			{
				string key = obj.GetType().ToString();
				if (dictionary.ContainsKey(key))
				{
					dictionary[key] += 1;
				} else
				{
					dictionary[key] = 1;
				}
			}
			
			var sortedData = new   List<KeyValuePair<string, int>>(dictionary);
			
			sortedData.Sort((KeyValuePair<string, int> firstPair, KeyValuePair<string, int> nextPair) =>
			                {
				// Comparing the second value to the first sorts in descending order, e.g. 40
				// Textures before 3 Meshes.
				return nextPair.Value.CompareTo(firstPair.Value);
			});

			foreach (KeyValuePair<string, int> pair in sortedData)
			{
				GUILayout.Label(pair.Key + ": " + pair.Value);
			}
		}
	}
}
