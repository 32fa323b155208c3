/*
 * OnJump plays the jump sound only if it isn't already playing.
 */
using System;

using UnityEngine;

using Boo.Lang;

[Serializable]
public class CycleJumpFX : MonoBehaviour
{
	public AudioSource sound;

	public void OnJump()
	{
		if (!sound.isPlaying)
			sound.Play();
	}
}
