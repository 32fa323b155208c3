/*
 * Plays the bike's materialise effect on the menu. Start is a coroutine: it looks up the menu
 * effects object, then shows the three skinned meshes while a sound and the "form" animation play.
 * After 1.25 seconds it bursts the particle group, stops the polygon particles 0.2 seconds later
 * and the rest after a further 0.2. Meanwhile Update eases the path effect's time toward 1 and
 * drives the menu's ground speed and camera track from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Boo.Lang;
using Boo.Lang.Runtime;

[Serializable]
public class BikeResFX : MonoBehaviour
{
	public GameObject bike;

	public GameObject grpParticle;
	public Transform sfx;

	public Animation anim;

	public GameObject particle;
	public GameObject particlePolys;
	public GameObject meshBike;
	public GameObject meshCore;
	public GameObject meshRings;

	public PathFX pathFX;

	private MainMenuFX menuFX;
	private float initialGroundSpeed;

	public IEnumerator Start()
	{
		menuFX = (MainMenuFX) FindObjectOfType(typeof(MainMenuFX));
		initialGroundSpeed = menuFX.groundSpeed;

		anim["rez"].speed = 1.2f;

		pathFX = (PathFX) GetComponent(typeof(PathFX));

		// Unparenting the sound transform means it no longer follows this object.
		sfx.parent = null;

		particle.particleEmitter.emit = false;
		particlePolys.particleEmitter.emit = false;

		RuntimeServices.SetProperty(meshBike.GetComponent(typeof(SkinnedMeshRenderer)), "enabled", false);
		RuntimeServices.SetProperty(meshCore.GetComponent(typeof(SkinnedMeshRenderer)), "enabled", false);
		RuntimeServices.SetProperty(meshRings.GetComponent(typeof(SkinnedMeshRenderer)), "enabled", false);

		sfx.audio.Play();
		bike.animation.Play("form");

		RuntimeServices.SetProperty(meshBike.GetComponent(typeof(SkinnedMeshRenderer)), "enabled", true);
		RuntimeServices.SetProperty(meshCore.GetComponent(typeof(SkinnedMeshRenderer)), "enabled", true);
		RuntimeServices.SetProperty(meshRings.GetComponent(typeof(SkinnedMeshRenderer)), "enabled", true);

		yield return new WaitForSeconds(1.25f);

		grpParticle.animation.Play("animParticle");
		particle.particleEmitter.emit = true;
		particlePolys.particleEmitter.emit = true;

		yield return new WaitForSeconds(0.2f);

		particlePolys.particleEmitter.emit = false;

		yield return new WaitForSeconds(0.2f);

		particle.particleEmitter.emit = false;
	}

	public void Update()
	{
		pathFX.time = Ease.Towards(pathFX.time, 1, 0.72f);
		// At time 0 the ground speed is unchanged, and at time 1 it is 0.2 times the starting
		// value, so 10 becomes 2.
		menuFX.groundSpeed = (1 - 0.8f * pathFX.time) * initialGroundSpeed;
		menuFX.cameraIntroAnimation["MainMenuCameraTrack"].normalizedTime = pathFX.time;
	}
}
