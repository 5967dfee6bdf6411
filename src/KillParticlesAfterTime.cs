/*
 * Stops the ParticleSystem on this GameObject killAfterSeconds after Start; the GameObject itself
 * is left in place.
 */
using UnityEngine;
using System.Collections;

public class KillParticlesAfterTime : MonoBehaviour
{
    public float killAfterSeconds = 60f;
    
    void Start()
    {
        StartCoroutine( KillAfterSeconds() );
    }
    
    IEnumerator KillAfterSeconds() {
        yield return new WaitForSeconds(killAfterSeconds);
        GetComponent<ParticleSystem>().Stop();
    }
}
