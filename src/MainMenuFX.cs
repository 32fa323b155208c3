/*
 * Runs the main-menu showcase of the light cycle. Start either plays the one-time camera intro or
 * loads the chosen character, then spawns the cycle and finds its joints. After that,
 * OnChangeState swaps between the DoCycle, DoSideview and DoDriveoff coroutines as the menu state
 * changes. All three share EaseCamera and the cached rootJoint and lean fields, while LateUpdate
 * scrolls the ground and spins the wheels every frame. LoadModel and SwitchCyclePrefab can replace
 * the cycle mid-menu while keeping its pose.
 */
using System.Collections;

[System.Serializable]
public class MainMenuFX
:
	UnityEngine.MonoBehaviour
{
	public UnityEngine.Animation lightCyclePrefab;

	public UnityEngine.GameObject bikeResPrefab;

	public UnityEngine.Animation cameraIntroAnimation;

	public string blackGuardResourceName = "blackGuard-mainMenu";

	public string femaleResourceName = "femaleCycle-mainMenu";

	public UnityEngine.Transform ground;

	public UnityEngine.Transform sideviewLocation;

	public float cameraEaseRate = 0.9F;

	public float titleMinZ = 0.0F;

	public float titleMaxZ = 5.0F;

	public float groundSpeed = 5.0F;

	public float groundMod = 50.0F;

	public float wheelTurn = 5.0F;

	public float driveOffSpeed = 25.0F;

	public float leanBias = 30.0F;

	private UnityEngine.Animation lightCycle;

	/// <summary>
	/// rootJoint is the spawned cycle's own transform, and all menu motion moves it; the wheel
	/// joints are children found by path under it.
	/// </summary>
	private UnityEngine.Transform rootJoint;

	private UnityEngine.Transform frontWheelJoint;

	private UnityEngine.Transform rearWheelJoint;

	private UnityEngine.Transform cameraRoot;

	private UnityEngine.Vector3 initialCameraPosition;

	private UnityEngine.Quaternion initialCameraRotation;

	private UnityEngine.Vector3 targetCameraPosition;

	private UnityEngine.Quaternion targetCameraRotation;

	private UnityEngine.Vector3 initialCyclePosition;

	/// <summary>
	/// The lean clip is used as a pose dial rather than played: its speed stays 0 and
	/// normalizedTime selects the tilt, with 0.5 as the middle pose.
	/// </summary>
	private UnityEngine.AnimationState lean;

	private Ribbon ribbon;

	private UnityEngine.Quaternion wheelRot = UnityEngine.Quaternion.identity;

	/// <summary>
	/// Static, so it outlives this component across scene loads; the camera intro plays only on the
	/// first menu visit in a run, or never once SkipIntro is set.
	/// </summary>
	private static bool firstTime = true;

	/// <summary>
	/// Starts true, so IsIntroAnimationPlaying reports true until Start has finished spawning the
	/// cycle.
	/// </summary>
	private bool isLoadingOtherCharacter = true;

	private float initialGroundSpeed;

	private MainMenuUI mainMenu;

	/// <summary>
	/// The asset shown in place of lightCyclePrefab; null means the default prefab is in use, which
	/// lets LoadModel skip reloading an asset already on screen.
	/// </summary>
	private AssetResource resource;

	public System.Collections.IEnumerator LoadModel(
		)
	{
		// Picks the cycle from the customization choice and swaps only when the wanted asset
		// differs from resource, so repeated calls do nothing; an unfinished load shows the
		// buffering UI while the coroutine waits on PendingLoad.
		if (CustomizationMgr.Inst.isBlackGuard)
		{
			if ((resource == null) || ! (resource.id == blackGuardResourceName)) {
				resource = (AssetResource) ResourceMgr.Inst.Load(blackGuardResourceName);
				if (! resource.IsLoaded) {
					mainMenu.ShowBuffering();
					yield return resource.PendingLoad;
					mainMenu.HideBuffering();
				}
				SwitchCyclePrefab(resource.AssetAsGameObject.animation);
			}
		}
		else
		{
			if (CustomizationMgr.Inst.gender == CustomizationMgr.Gender.Male)
			{
				// Going back to male swaps only when a resource model is showing, and clears
				// resource so a later female or black-guard choice loads again.
				if (resource != null)
				{
					resource = null;
					SwitchCyclePrefab(lightCyclePrefab);
				}
			}
			else
			{
				if ((resource == null) || ! (resource.id == femaleResourceName)) {
					resource = (AssetResource) ResourceMgr.Inst.Load(femaleResourceName);
					if (! resource.IsLoaded) {
						mainMenu.ShowBuffering();
						yield return resource.PendingLoad;
						mainMenu.HideBuffering();
					}
					SwitchCyclePrefab(resource.AssetAsGameObject.animation);
				}
			}
		}
	}

	public bool IsIntroAnimationPlaying(
		)
	{
		return isLoadingOtherCharacter;
	}

	public void SwitchCyclePrefab(
			UnityEngine.Animation prefab )
	{
		// The new cycle spawns at the old one's current position and rotation, so a swap during a
		// sway or drive-off does not jump.
		UnityEngine.Animation newLightCycle = (UnityEngine.Animation) UnityEngine.Object.Instantiate(prefab, rootJoint.position, rootJoint.rotation);
		UnityEngine.AnimationState newLean = newLightCycle["lean"];

		newLean.speed = 0.0F;
		// Copying normalizedTime keeps the current tilt, so the swap does not pop to another lean.
		newLean.normalizedTime = lean.normalizedTime;

		UnityEngine.Object.Destroy(lightCycle.gameObject);

		lightCycle = newLightCycle;
		lean = newLean;

		// Must run before the ribbon reroot, because the Find below goes through rootJoint, which
		// only now points at the new cycle; until then the wheel joint fields still refer to the
		// destroyed one.
		CannabalizeCycle();

		ribbon.RerootChasis(rootJoint.Find("tl_r_v_m_lightBikeStandard:dx_c_root/tl_r_v_m_lightBikeStandard:def_main"));
	}

	private void CannabalizeCycle(
		)
	{
		rootJoint = lightCycle.transform;
		frontWheelJoint = rootJoint.Find("tl_r_v_m_lightBikeStandard:dx_c_root/tl_r_v_m_lightBikeStandard:def_c_wheelFront");
		rearWheelJoint = rootJoint.Find("tl_r_v_m_lightBikeStandard:dx_c_root/tl_r_v_m_lightBikeStandard:def_c_wheelRear");
	}

	public System.Collections.IEnumerator Start(
		)
	{
		cameraRoot = UnityEngine.Camera.main.transform;
		initialCameraPosition = cameraRoot.position;
		initialCameraRotation = cameraRoot.rotation;

		if (Game.Inst && Game.Inst.Attribs.ContainsKey("SkipIntro"))
		{
			MainMenuFX.firstTime = false;
		}

		// On the first visit with an intro prefab, the camera is parented to the intro animation
		// and zeroed so the MainMenuCameraTrack clip drives it; it is unparented and restored to
		// its saved pose after the intro.
		if (MainMenuFX.firstTime && bikeResPrefab)
		{
			cameraRoot.parent = cameraIntroAnimation.transform;
			cameraRoot.localPosition = UnityEngine.Vector3.zero;
			cameraRoot.localRotation = UnityEngine.Quaternion.identity;

			cameraIntroAnimation.Play("MainMenuCameraTrack");
		}

		initialGroundSpeed = groundSpeed;
		mainMenu = (MainMenuUI) GetComponent(typeof(MainMenuUI));

		UnityEngine.Animation pendingAnimation = lightCyclePrefab;
		bool isIntro = false;

		ribbon = (Ribbon) GetComponent(typeof(Ribbon));
		ribbon.enabled = false;
		// Disable for the main menu

		if (MainMenuFX.firstTime && bikeResPrefab)
		{
			// Intro timing: 0.15 s before the bikeResPrefab effect spawns, then 2.6 s for it to
			// play before it is removed.
			yield return new UnityEngine.WaitForSeconds(0.15F);

			UnityEngine.GameObject go = (UnityEngine.GameObject) UnityEngine.Object.Instantiate(bikeResPrefab, transform.position, transform.rotation);

			yield return new UnityEngine.WaitForSeconds(2.6F);
			// finish the intro

			UnityEngine.Object.Destroy(go);

			cameraRoot.parent = null;
			cameraRoot.position = initialCameraPosition;
			cameraRoot.rotation = initialCameraRotation;

			MainMenuFX.firstTime = false;

			isIntro = true;
		}
		else if (CustomizationMgr.Inst.isBlackGuard)
		{
			mainMenu.ShowBuffering();

			// Without the intro, the black guard must wait for its asset before the cycle can be
			// spawned, so buffering stays visible until PendingLoad completes.
			isLoadingOtherCharacter = true;
			AssetResource assetHandle = (AssetResource) ResourceMgr.Inst.Load(blackGuardResourceName);
			yield return assetHandle.PendingLoad;

			pendingAnimation = assetHandle.AssetAsGameObject.animation;
			mainMenu.HideBuffering();
		}

		// Only the Animation component is destroyed; its GameObject stays in the scene.
		UnityEngine.Object.Destroy(cameraIntroAnimation);

		lightCycle = (UnityEngine.Animation) UnityEngine.Object.Instantiate(pendingAnimation, transform.position, transform.rotation);
		CannabalizeCycle();

		initialCyclePosition = rootJoint.position;
		lean = lightCycle["lean"];
		lean.speed = 0.0F;
		// Holds the lean at the middle of the clip so the cycle is centred before any state
		// coroutine runs.
		lean.normalizedTime = 0.5F;

		if (isIntro)
		{
			// After the intro the cycle plays landing, then blends into the frozen lean pose over
			// 0.5 s.
			lightCycle.Play("landing");
			lightCycle.CrossFade("lean", 0.5F);
		}

		lean.speed = 0.0F;
		groundSpeed = initialGroundSpeed;

		ribbon.enabled = true;

		// Passes the new cycle's root to any OnPoseReady handler on this GameObject; no receiver
		// is required.
		SendMessage("OnPoseReady", rootJoint, UnityEngine.SendMessageOptions.DontRequireReceiver);

		isLoadingOtherCharacter = false;
	}

	public void OnChangeState(
			string state )
	{
		// Stopping every coroutine first leaves only one motion routine moving the cycle and
		// camera; 'mode' and 'track' both drive off, and any other state leaves the cycle where it
		// is.
		StopAllCoroutines();

		switch (state)
		{
		case "title":
			StartCoroutine("DoCycle");
			break;

		case "genderColor":
			StartCoroutine("DoSideview");
			break;

		case "mode":
			StartCoroutine("DoDriveoff");
			break;

		case "track":
			StartCoroutine("DoDriveoff");
			break;

		default:
			break;
		}
	}

	public System.Collections.IEnumerator DoCycle(
		)
	{
		float targetZ;

		float lastZ;
		float dZ;

		UnityEngine.Vector3 cyclePos;

		while (true)
		{
			// Each pass picks a random target z in titleMinZ..titleMaxZ and drifts toward it for
			// 2–3 s before picking again.
			targetZ = UnityEngine.Random.Range(titleMinZ, titleMaxZ);

			float time = UnityEngine.Random.Range(2.0F, 3.0F);
			while (time > 0.0)
			{
				lastZ = rootJoint.position.z;
				dZ = Ease.Towards(lastZ, targetZ, 0.5F) - lastZ;

				// The lean follows the per-frame z step: the target is 0.5 - leanBias * dZ. With
				// leanBias 30, a step of +0.01 aims for 0.2 and a step of -0.01 aims for 0.8, and
				// the current value eases toward that target.
				lean.normalizedTime = Ease.Towards(lean.normalizedTime, leanBias * -1.0F * dZ + 0.5F, 0.95F);

				dZ = rootJoint.position.z + dZ;
				cyclePos = rootJoint.position;
				cyclePos.z = dZ;
				rootJoint.position = cyclePos;

				time -= UnityEngine.Time.deltaTime;

				EaseCamera(initialCameraPosition, initialCameraRotation);
				// Also rolls the cycle back into place if an earlier drive-off left it off to the
				// side.
				ReturnCycleToInitialPosition();

				yield return null;
			}
		}
	}

	public System.Collections.IEnumerator DoSideview(
		)
	{
		// Runs for 1000 frames and then ends, leaving the camera and cycle wherever they reached.
		for (int i = 0;
				i < 1000;
				i++)
		{
			EaseCamera(sideviewLocation.position, sideviewLocation.rotation);

			float cyclingPosZ = Ease.Towards(rootJoint.position.z, initialCyclePosition.z, 0.75F);
			UnityEngine.Vector3 cyclePos = rootJoint.position;
			cyclePos.z = cyclingPosZ;
			rootJoint.position = cyclePos;

			// Clamp01 keeps normalizedTime inside the clip while the lean returns to the middle.
			lean.normalizedTime = UnityEngine.Mathf.Clamp01(Ease.Towards(lean.normalizedTime, 0.5F, 0.95F));

			ReturnCycleToInitialPosition();

			yield return null;
		}
	}

	public System.Collections.IEnumerator DoDriveoff(
		)
	{
		for (int i = 0;
				i < 1000;
				i++)
		{
			EaseCamera(sideviewLocation.position, sideviewLocation.rotation);

			float cyclingPosZ = Ease.Towards(rootJoint.position.z, initialCyclePosition.z, 0.75F);
			UnityEngine.Vector3 cyclePos = rootJoint.position;
			cyclePos.z = cyclingPosZ;
			rootJoint.position = cyclePos;

			// Moves the cycle along +x at driveOffSpeed units per second; this routine never calls
			// ReturnCycleToInitialPosition, so the cycle keeps moving away.
			float cyclingPosX = rootJoint.position.x + driveOffSpeed * UnityEngine.Time.deltaTime;
			cyclePos = rootJoint.position;
			cyclePos.x = cyclingPosX;
			rootJoint.position = cyclePos;
			lean.normalizedTime = UnityEngine.Mathf.Clamp01(Ease.Towards(lean.normalizedTime, 0.5F, 0.95F));

			yield return null;
		}
	}

	public void EaseCamera(
			UnityEngine.Vector3 p,
			UnityEngine.Quaternion r )
	{
		cameraRoot.position = Ease.Towards(cameraRoot.position, p, cameraEaseRate);
		cameraRoot.rotation = Ease.Towards(cameraRoot.rotation, r, cameraEaseRate);
	}

	public void ReturnCycleToInitialPosition(
		)
	{
		// Being past the start in x means a drive-off ran, so the cycle is placed 10 units behind
		// its start and then driven forward each frame. For example, driveOffSpeed 25 at 0.02 s
		// frames gives 0.5 per frame, about 20 frames to return. The last clamp stops it exactly
		// at the start, and within 0.1 of the start it is left alone.
		if (rootJoint.position.x > initialCyclePosition.x)
		{
			float clampPos = initialCyclePosition.x - 10.0F;
			UnityEngine.Vector3 iPos = rootJoint.position;
			iPos.x = clampPos;
			rootJoint.position = iPos;
		}
		else if (rootJoint.position.x < initialCyclePosition.x - 0.1F)
		{
			float driveOffX = rootJoint.position.x + driveOffSpeed * UnityEngine.Time.deltaTime;
			UnityEngine.Vector3 driveoffPos = rootJoint.position;
			driveoffPos.x = driveOffX;
			rootJoint.position = driveoffPos;

			if (rootJoint.position.x > initialCyclePosition.x)
			{
				UnityEngine.Vector3 iPos = rootJoint.position;
				iPos.x = initialCyclePosition.x;
				rootJoint.position = iPos;
			}
		}
	}

	public void LateUpdate(
		)
	{
		// The ground slides in x by groundSpeed per second and wraps with %; for example, 49.9 +
		// 0.2 gives 0.1 with groundMod 50, so the ground stays within one groundMod span.
		float gx = (ground.position.x + groundSpeed * UnityEngine.Time.deltaTime) % groundMod;
		UnityEngine.Vector3 gp = ground.position;
		gp.x = gx;
		ground.position = gp;
		// frontWheelJoint is set only once Start has spawned the cycle, so this also skips the
		// frames while Start is still waiting.
		if (frontWheelJoint)
		{
			// wheelRot grows by wheelTurn degrees per second about x and is multiplied onto each
			// wheel's current rotation.
			wheelRot *= UnityEngine.Quaternion.Euler(wheelTurn * UnityEngine.Time.deltaTime, 0.0F, 0.0F);
			frontWheelJoint.rotation = frontWheelJoint.rotation * wheelRot;
			rearWheelJoint.rotation = rearWheelJoint.rotation * wheelRot;

			// The ribbon's waypoints shift by the same x step as the ground, so the trail stays
			// fixed against the moving floor.
			ribbon.OffsetWaypoints(new UnityEngine.Vector3(groundSpeed * UnityEngine.Time.deltaTime, 0.0F, 0.0F));
		}
	}
}
