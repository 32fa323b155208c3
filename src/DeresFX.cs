/*
 * Breaks the bike apart. DeresFX's Start gives each shrapnel impulse a random tilt of about 25
 * degrees around X and Z and prepares the piece's spin. Update then moves every piece under
 * gravity while the body tumbles and falls. With autoDestroy set, the object is destroyed after
 * one second.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Boo.Lang;

[Serializable]
public class Shrapnel {
	public Transform root;
	public Vector3 impulse;

	private Quaternion rot;

	public void Start() {
		// rot is a 100-degree turn about the impulse direction, built after the impulse has been
		// randomised.
		rot = Quaternion.AngleAxis(100, impulse);
	}

	public void Update(float dt) {
		const float minSpeed = 0.5f;
		// Once a piece's speed drops to 0.5 or below, it stops moving for good, because nothing
		// else changes its impulse, but it keeps spinning.
		if (impulse.sqrMagnitude > minSpeed * minSpeed) {
			impulse += dt * Physics.gravity;
			root.position += dt * impulse;
		}
		root.localRotation = Quaternion.Lerp(root.localRotation, root.localRotation * rot, dt);
	}
}

[Serializable]
public class DeresFX : MonoBehaviour
{
	public bool autoDestroy;
	public float bodyRotationRate;
	public Vector3 bodyImpulse;
	public Transform body;
	public Transform[] bodyJoints;
	public Shrapnel[] shrapnel;

	private float prevTime;

	public DeresFX() {
		autoDestroy = false;
		bodyRotationRate = 25;
	}

	public IEnumerator Start() {
		for (int ii = 0; ii < shrapnel.Length; ii++) {
			shrapnel[ii].impulse = Quaternion.Euler(UnityEngine.Random.Range(-25, 25), 0, UnityEngine.Random.Range(-25, 25)) * shrapnel[ii].impulse;
			shrapnel[ii].Start();
		}
		if (autoDestroy) {
			yield return new WaitForSeconds(1);
			Destroy(gameObject);
		}
	}

	public void Update() {
		float dt = Time.deltaTime;
		foreach (Shrapnel proj in shrapnel) {
			proj.Update(dt);
		}
		body.rotation = body.rotation * Quaternion.Euler(bodyRotationRate * -dt, 0, 0);
		bodyImpulse += dt * Physics.gravity;
		body.localPosition += dt * bodyImpulse;
	}
}
