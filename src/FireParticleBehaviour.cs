/*
 * Tracks how long a fire effect has existed. After 10 seconds its child particle emitters stop
 * emitting, and after 15 seconds the whole object is destroyed, leaving five seconds for particles
 * already emitted.
 */
using UnityEngine;

public class FireParticleBehaviour : MonoBehaviour 
{
    const float maxBurningTime = 10.0f;

    private float burningTime = 0.0f;

	// Use this for initialization
	void Start () 
    {
	    
	}
	
	// Update is called once per frame
	void Update () 
    {
        burningTime += Time.deltaTime;

        if (burningTime > FireParticleBehaviour.maxBurningTime)
        {
            this.StopEmitting();
        }
        if (burningTime > 15)
        {
            Destroy(gameObject);
        }
	}

    public void StopEmitting()
    {
        ParticleEmitter[] emitters = this.GetComponentsInChildren<ParticleEmitter>();

        foreach (ParticleEmitter emitter in emitters)
        {
            emitter.emit = false;
        }
    }
}
