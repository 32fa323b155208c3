/*
 * Plays the assigned collectable sound clip when PlayCollectableSound is called.
 */
using UnityEngine;

public class CollectableSFX : MonoBehaviour {
	public AudioSource collectableSound;
	
	public CollectableSFX ()
	{
	}
	
	public void PlayCollectableSound () {
		collectableSound.Play();
	}
}
