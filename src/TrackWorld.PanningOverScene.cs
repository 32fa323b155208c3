/*
 * Coroutine that moves the main camera over the first panOverCount active mods, capped at their
 * count, one frame per step. For each mod it lerps from panOverStartLocation to panOverEndLocation
 * over panOverSeconds.
 */
using UnityEngine;
using System.Collections;

public partial class TrackWorld
{
	IEnumerator PanningOverScene()
	{
		state = State.PanningOverScene;
		
		Transform cam = Camera.main.transform;
		
		for (int i = 0; i < Mathf.Min(panOverCount, mActiveMods.Count); ++i)
		{
			TrackMod mod = mActiveMods[i];
			
			// The last frame has u below 1, so the camera never sits exactly at the end location.
			for (float t = 0f; t < panOverSeconds; t += Time.deltaTime)
			{
				float u = t / panOverSeconds;
				cam.position = Vector3.Lerp(mod.panOverStartLocation.position, mod.panOverEndLocation.position, u);
				cam.rotation = Quaternion.Slerp(mod.panOverStartLocation.rotation, mod.panOverEndLocation.rotation, u);
				yield return null;
			}
		}
	}
}
