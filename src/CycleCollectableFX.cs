/*
 * Start replaces the prefab field with an instance parented to root, and each OnCollectable emits
 * one burst from it.
 */
using System;

using UnityEngine;

using Boo.Lang;

[Serializable]
public class CycleCollectableFX : MonoBehaviour
{
	public Transform root;
	public ParticleEmitter emitterPrefab;

	public void Start()
	{
		emitterPrefab = (ParticleEmitter)Instantiate(emitterPrefab, root.position, root.rotation);
		emitterPrefab.transform.parent = root;
	}

	public void OnCollectable()
	{
		emitterPrefab.Emit();
	}
}
