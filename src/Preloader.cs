/*
 * Drives the launch loading screen and survives scene loads. It loads each listed scene in turn
 * asynchronously, and runs the ObjectCache loading sequence after the scene that holds it. It then
 * raises loadingCompleted and destroys itself. The coroutine only raises a target percent, and
 * Update eases the bar toward that target each frame.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Preloader : MonoBehaviour
{
    public int[] levelToLoadIndex = {1, 2, 3};
	public int sceneContainingObjectCache = 2;
	public UISprite loadingBar;
	public Animation playOnceOnLaunch;

    public float loadingBarMaxScale;
    public float loadingBarStartPos;
    private float maxScale;
    private float currentPercent;

    public static event System.Action loadingCompleted;

    /// <summary>
    /// Starts at 0.1, so the bar heads toward a tenth before any load reports progress;
    /// SetBarPercent(0) cannot lower it.
    /// </summary>
    private float targetPercent = 0.1f;
	
	private void Start()
	{
		DontDestroyOnLoad(gameObject);
		StartCoroutine(LoadGame());
        SetBarPercent(0);
		if (playOnceOnLaunch)
			playOnceOnLaunch.Play();
	}

    private void SetBarPercent(float pc)
    {
        // Max keeps the target from moving backward when a new phase starts with low progress.
        targetPercent = Mathf.Max(targetPercent, pc);
    }

    private void Update()
    {
        // k is the share of the old value kept: at 1/60 s it is 0.01, so each frame moves almost
        // fully to the target.
        float k = Mathf.Clamp01( Time.deltaTime * 0.6f );
        currentPercent = ( currentPercent * k ) + ( targetPercent * ( 1-k ) );

        float amount = Mathf.Clamp01( currentPercent * 1.0f );

        GeometryUtils.SetLocalScaleX(loadingBar.transform, amount * loadingBarMaxScale);
        GeometryUtils.SetLocalX(loadingBar.transform, loadingBarStartPos - (1-amount)*loadingBarMaxScale*0.5f);
    }
	
	private IEnumerator LoadGame()
	{
		// One share per listed scene plus one for the cache; three scenes give 0.25 each.
		int count = levelToLoadIndex.Length + 1; // for the object cache
        float perItem = 1.0f / count;
        float complete = 0.0f;
        

        yield return new WaitForEndOfFrame();
		
		foreach (int sceneIndex in levelToLoadIndex)
		{
			AsyncOperation load = Application.LoadLevelAsync(sceneIndex);
			
			while (!load.isDone)
            {
                SetBarPercent(complete + load.progress * perItem); 
				yield return new WaitForEndOfFrame();
            }

            complete += perItem;
            SetBarPercent(complete);

			if (sceneIndex == sceneContainingObjectCache)
			{
				ObjectCache cache = GameObject.Find("Object Cache").GetComponent<ObjectCache>();
				
				if (cache != null)
				{
					cache.BeginLoadingSequence();
					while (cache.IsLoading())
                    {
                        SetBarPercent(complete + cache.GetPercentComplete() * perItem);
						yield return new WaitForEndOfFrame();
                    }
				}
				
				DontDestroyOnLoad(GameObject.Find("_SmoothMoves_Manager").gameObject);
                complete += perItem;
                SetBarPercent(complete);
			}
		}
        if (loadingCompleted != null) loadingCompleted();
	    Destroy(gameObject);
	}
}
