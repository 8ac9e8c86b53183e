/*
 * Plays or stops the listed particle systems, either all of them or those whose GameObject name
 * equals a given string. Null entries are skipped.
 */
using UnityEngine;

public class PlayParticleEffect : MonoBehaviour
{
	public ParticleSystem[] targets;
	
	public void PlayEffect(string pfxName)
    {
		for(int i = 0; i < targets.Length; i++)
        {
			if(targets[i] == null)
            {
				continue;
			}

			// Matching continues past the first hit, so every entry sharing the name plays.
			if(targets[i].gameObject.name == pfxName)
            {
				targets[i].Play();
			}
		}
	}
	
	public void PlayAll()
    {
		for(int i = 0; i < targets.Length; i++)
        {
			if(targets[i] == null)
            {
				continue;
			}

			targets[i].Play();
		}
	}
	
	public void StopEffect(string pfxName)
    {
		for(int i = 0; i < targets.Length; i++)
        {
			if(targets[i] == null)
            {
				continue;
			}

			if(targets[i].gameObject.name == pfxName)
            {
				// This uses the same name rule as PlayEffect.
				targets[i].Stop();
			}
		}
	}
	
	public void StopAll()
    {
		for (int i = 0; i < targets.Length; i++)
        {
			if(targets[i] == null)
            {
				continue;
			}

			targets[i].Stop();
		}
	}
}
