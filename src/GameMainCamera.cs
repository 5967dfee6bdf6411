/*
 * Keeps one particle object, parented under this camera, that matches the currently loaded level
 * sequence, and swaps it whenever the level-loaded event fires. Entries in particles line up by
 * index with levelSequences.
 */
using UnityEngine;

public class GameMainCamera : MonoBehaviour
{
	public LevelSequence[] levelSequences;
	public GameObject[] particles;

	private GameObject childParticles;
	/// <summary>
	/// Prefab the current child came from, so a load that keeps the same prefab reuses the existing
	/// child.
	/// </summary>
	private GameObject childParticlesPrefab;

	private void Awake()
	{
        gameObject.SetActive(false);
        GameBuilder.Instance.SetGameMainCam(camera);
		LevelSequenceController.levelLoadedEvent += UpdateParticles;
	}

	private void OnDestroy()
	{
		LevelSequenceController.levelLoadedEvent -= UpdateParticles;
	}
	
	private int GetIndexOfLevelSequence(LevelSequence seq)
	{
		for (int i=0;i<levelSequences.Length;i++)
		{
			if (levelSequences[i]==seq)
			{
				return i;
			}
		}
		
		// -1 means the sequence is unlisted; UpdateParticles then leaves any current child in
		// place.
		return -1;
	}
	
	private void UpdateParticles()
	{
		int seqIndex=GetIndexOfLevelSequence(LevelSequenceController.controller.CurrentLevelSequence);
		if (seqIndex!=-1)
		{
			// A null prefab entry removes the old child and spawns nothing.
			if (childParticles!=null && childParticlesPrefab!=particles[seqIndex])
			{
				DestroyImmediate(childParticles);
				childParticles=null;
			}
			
			if (childParticles==null && particles[seqIndex]!=null)
			{
				childParticles=Instantiate(particles[seqIndex], Vector3.zero, Quaternion.identity) as GameObject;
				childParticlesPrefab=particles[seqIndex];
				childParticles.transform.parent=gameObject.transform;
				childParticles.transform.localPosition=Vector3.zero;
			}
		}	
	}
}
