/*
 * Creates an asset bundle from an embedded byte asset, then loads each named asset from it in turn
 * into a caller-supplied array, yielding each frame while waiting. Progress goes to percentLoaded,
 * with bundle creation and each asset taking an equal share.
 */
using System;
using System.Collections;
using UnityEngine;

public class AssetBundleReference : MonoBehaviour {

	public TextAsset assetBundle;
	public string[] assetsToInstantiateFromBundle;

	public float percentLoaded = 0;

	public IEnumerator LoadObjectsInAssetBundle(UnityEngine.Object[] objArray) {

		// The extra slot is for bundle creation. For example, 3 names give count 4 and perItem
		// 0.25, so progress reaches 0.25 after the bundle and 0.5 after the first asset.
		int count = assetsToInstantiateFromBundle.Length + 1;

		float perItem = 1.0f / count;
		float complete = 0.0f;

		percentLoaded = 0;

		AssetBundleCreateRequest request = AssetBundle.CreateFromMemory(assetBundle.bytes);
		while (!request.isDone) {
			percentLoaded = complete + (request.progress * perItem);
			yield return new WaitForEndOfFrame();
		}
		complete += perItem;

		AssetBundle bundle = request.assetBundle;

		int index = 0;
		foreach (string assetName in assetsToInstantiateFromBundle) {
			AssetBundleRequest assetRequest = bundle.LoadAsync(assetName, typeof(UnityEngine.Object));

			while (!assetRequest.isDone) {
				percentLoaded = complete + (assetRequest.progress * perItem);
				yield return new WaitForEndOfFrame();
			}

			// The caller's array must hold at least one entry per name.
			objArray[index] = assetRequest.asset;
			++index;

			complete += perItem;
		}

		// Frees the bundle but keeps the assets loaded from it, so the same data can load again.
		bundle.Unload(false);
		percentLoaded = 1.0f;
	}
}
