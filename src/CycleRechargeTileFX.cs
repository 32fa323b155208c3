/*
 * Start swaps the prefab for an instance under root, and each OnRechargeTile runs a coroutine of
 * timed bursts.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Boo.Lang;

[Serializable]
public class CycleRechargeTileFX : MonoBehaviour
{
	public Transform root;
	public ParticleEmitter emitterPrefab;
	public int count;
	public float delaySeconds;

	public CycleRechargeTileFX()
	{
		count = 5;
		delaySeconds = 0.15f;
	}

	public void Start()
	{
		emitterPrefab = (ParticleEmitter)Instantiate(emitterPrefab, root.position, root.rotation);
		emitterPrefab.transform.parent = root;
	}

	public void OnRechargeTile()
	{
		StartCoroutine(DoEmits());
	}

	public IEnumerator DoEmits()
	{
		emitterPrefab.Emit();
		// The count starts at 1 because the first burst fires at once. With the defaults of 5 and
		// 0.15, bursts come at 0, 0.15, 0.3, 0.45 and 0.6 seconds.
		for (int ii = 1; ii < count; ii++) {
			yield return new WaitForSeconds(delaySeconds);
			emitterPrefab.Emit();
		}
	}
}
