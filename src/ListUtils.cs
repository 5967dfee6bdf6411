/*
 * Random helpers for indexed lists, drawing from Unity's Random: an in-place shuffle and a pick of
 * one item.
 */
using System.Collections.Generic;
using UnityEngine;

public class ListUtils {

	/// <summary>
	/// Shuffles the list in place (Fisher-Yates).
	/// </summary>
	public static void Shuffle<T>(IList<T> list) {
		for (int i = list.Count - 1; i > 0; i--) {
			// The int max of Random.Range is exclusive, so j runs 0..i and an item may stay where
			// it is.
			int j = Random.Range(0, i + 1);
			T item = list[i];
			list[i] = list[j];
			list[j] = item;
		}
	}

	public static T RandomItem<T>(IList<T> list) {
		return list[Random.Range(0, list.Count)];
	}
}
