/*
 * Drives a chase camera for the vehicle. It blends the camera between near, far and pulled-out
 * anchor transforms using normalized speed and a pull-back amount, rolls the anchor container to
 * follow velocity and steering, and eases the field of view. Start runs the whole camera loop as
 * one coroutine: an optional intro pan, then per-frame following until the track reaches its
 * ending flourish, then an endless orbit. A guard kill starts a slow-motion focus as a single
 * modal coroutine that the main loop waits on. Damage starts a rumble whose roll ComputeCameraRoot
 * multiplies into its rotation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(CycleActuator))]
public class CycleCamera : MonoBehaviour {
	
	public float minSpeed = 0.5f;
	public float fieldOfViewEasing = 0.95f;
	public float fovNear = 60f;
	public float fovFar = 100f;
	public float fovPulledBack = 45f;
	public float fovReverse = 40f;
	public float fovBoost = 80;
	
	public float tiltAmp = 15f;
	public bool tiltEnabled = true;
	public float ratePullBack = 0.9f;
	public float ratePullIn = 0.9f;
	public float restoreCameraDelaySeconds = 0.5f;
	
	public float axisEasing = 0.5f;
	
	Vehicle mCycle;
	CycleActuator mActuator;
	Transform mRoot;
	Transform mCamRoot;
	Transform mCamLocParent;
	Transform mCamNearLoc;
	Transform mCamFarLoc;
	Transform mCamPullOutLoc;
	Camera mCamera;
	Rigidbody mBody;
	float mPullBackAmount;
	float mPullBackTime;
	Coroutine mModal;
	Quaternion mAxisRotation;

	public float focusDistance = 3f;
	public float focusEasing = 0.95f;
	public float focusTimeScale = 0.5f;
	public float focusSeconds = 3f;
	public float focusFov = 40f;
	
	public float velocityToAngle = 2f;
	public float minRotX = -20f;
	public float maxRotX = 20f;

	public float rumbleDegrees = 15f;
	public float rumbleDuration = 1f;
	public float rumbleWiggleCount = 3f;
	Quaternion mRumbleRotation = Quaternion.identity;
	bool mIsRumbling = false;

	public float orbitDegreesPerSecond = 35f;
	public float orbitPitchDegrees = 45f;
	public float orbitRadius = 5f;
	public float orbitEasing = 0.9f;
	public float orbitFov = 55f;

	public Camera optCamera;
	public bool reverseView;
	
	void OnBlackGuardKill(BlackGuard guard) {
		// StartModalCoroutine drops this request if another modal coroutine is still running.
		StartModalCoroutine(SlowMoFocus(guard.transform.position));
	}

	void OnDamage() {
		// The flag blocks overlapping rumbles; DamageRumble clears it when it finishes.
		if (!mIsRumbling) {
			mIsRumbling = true;
			StartCoroutine(DamageRumble());
		}
	}

	// Use this for initialization
	IEnumerator Start () {
		
		mBody = rigidbody;
		mCycle = GetComponent<Vehicle>();

		mCamera = optCamera != null ? optCamera : Camera.main;
		mCamRoot = mCamera.transform;
		mRoot = transform;
		mActuator = GetComponent<CycleActuator>();
		
		mCamLocParent = mRoot.Find ("CameraLocationsContainer");
		mCamNearLoc = mCamLocParent.Find ("CameraNearLocation");
		mCamFarLoc = mCamLocParent.Find ("CameraFarLocation");
		mCamPullOutLoc = mCamLocParent.Find ("CameraVeryFarLocation");
		Transform camReverseLoc = mRoot.Find ("CameraReverseLocation");
		Transform camPanLoc = mRoot.Find ("CameraPanLocation");

		mCamRoot.position = camPanLoc.position;
		mCamRoot.rotation = camPanLoc.rotation;
		// Seeds the eased axis from the container's current rotation so the first UpdateAxis call
		// does not swing from identity.
		mAxisRotation = mCamLocParent.rotation;

		Vector3 camRootEndPosition;
		Quaternion camRootEndRotation;
		
		if (TrackWorld.Inst && TrackWorld.Inst.doCountDown) {
			float panT = 0f;
			// panT grows by deltaTime/3, so the pan lasts about three seconds of scaled time. The
			// end pose is recomputed every frame so the pan keeps tracking the moving vehicle.
			while (panT < 1f) {
				yield return null;
				
				mCamera.fieldOfView = ComputeFieldOfView();
				UpdateAxis();
				ComputeCameraRoot(out camRootEndPosition, out camRootEndRotation);
				mCamRoot.position = Vector3.Lerp(camPanLoc.position, camRootEndPosition, panT);
				mCamRoot.rotation = Quaternion.Slerp(camPanLoc.rotation, camRootEndRotation, panT);
				panT += Time.deltaTime / 3f;
			}
		}
		
		while (!ShouldOrbit) {
			
			// While a modal coroutine runs, the loop waits on it, so the modal alone moves the
			// camera. Clearing the handle afterwards lets StartModalCoroutine accept the next one.
			if (mModal != null) {
				yield return mModal;
				mModal = null;
			}
				
			yield return null;
			
			UpdatePullBackAmount();
			UpdateAxis();
			
			// Reverse view snaps to a fixed pose and field of view. Pull-back and axis still
			// update above, so the normal view resumes from current values.
			if (reverseView) {
				mCamRoot.position = camReverseLoc.position;
				mCamRoot.rotation = camReverseLoc.rotation;
				mCamera.fieldOfView = fovReverse;
			}
			else {
				mCamera.fieldOfView = ComputeFieldOfView();
				ComputeCameraRoot(out camRootEndPosition, out camRootEndRotation);			
				mCamRoot.position = camRootEndPosition;
				mCamRoot.rotation = camRootEndRotation;
			}
		}
		
		// OrbitFlourish never ends, so Start stays suspended here for good.
		yield return StartCoroutine(OrbitFlourish());
	}
	
	IEnumerator SlowMoFocus(Vector3 position) {
		
		mBody.interpolation = RigidbodyInterpolation.Interpolate;
		yield return null;
		
		// Slow time, then ease the camera towards the target.
		// In the final moments, start releasing the time-scale.
		
		TimeMgr.Inst.SetUnlockedTimeScale(focusTimeScale);
		
		// Real time is used so the easing runs at its normal pace while the time scale is lowered.
		float startTime = Time.realtimeSinceStartup;
		float lastTime = startTime;
		float time = startTime;
		float t = 0f;
		
		while (time - startTime < focusSeconds) {
			lastTime = time;
			yield return null;
			time = Time.realtimeSinceStartup;
			
			Vector3 origPosition;
			Quaternion origRotation;
			ComputeCameraRoot(out origPosition, out origRotation);
			
			// The camera ends focusDistance short of the target along this direction, looking at
			// it.
			Vector3 targetDelta = (position - origPosition).normalized;
			t = Ease.Towards(t, 1f, focusEasing, time - lastTime);
			
			mCamRoot.position = Vector3.Lerp(origPosition, position - focusDistance * targetDelta, t);
			mCamRoot.rotation = Quaternion.Slerp(origRotation, Quaternion.LookRotation(targetDelta), t);
			mCamera.fieldOfView = Ease.Towards(mCamera.fieldOfView, focusFov, focusEasing);
		}
		
		// ease out against the last known cycle position
		
		t = 0f;
		// The pose at the end of the focus is the starting point of the blend back to the follow
		// pose.
		Vector3 easePosition = mCamRoot.position;
		Quaternion easeRotation = mCamRoot.rotation;
		float easeFov = mCamera.fieldOfView;
		
		// The loop exits once t passes 0.99, and the time scale is then set to exactly 1 below.
		while (t < .99f) {
			
			lastTime = time;
			yield return null;
			time = Time.realtimeSinceStartup;
			
			UpdateAxis();
			UpdatePullBackAmount();
			
			Vector3 origPosition;
			Quaternion origRotation;
			ComputeCameraRoot(out origPosition, out origRotation);
			
			t = Ease.Towards(t, 1f, focusEasing, time - lastTime);
			
			mCamRoot.position = Vector3.Lerp(easePosition, origPosition, t);
			mCamRoot.rotation = Quaternion.Slerp(easeRotation, origRotation, t);
			mCamera.fieldOfView = Mathf.Lerp(easeFov, ComputeFieldOfView(), t);
			// The time scale rises with t, e.g. 0.5 at t=0 and 0.75 at t=0.5 with the default
			// focusTimeScale.
			TimeMgr.Inst.SetUnlockedTimeScale(Mathf.Lerp(focusTimeScale, 1f, t));
		}
		
		TimeMgr.Inst.SetUnlockedTimeScale(1f);
		mBody.interpolation = RigidbodyInterpolation.None;
	}
	
	IEnumerator DamageRumble() {
		float startTime = Time.realtimeSinceStartup;
		float time = 0f;
		while (time < rumbleDuration) {
			yield return null;
			time = Time.realtimeSinceStartup - startTime;
			float realT = time / rumbleDuration;
			// The roll's amplitude falls linearly to zero, and the sine completes
			// rumbleWiggleCount cycles. With the defaults, at 1/12 s realT is 0.083, the sine is
			// 1, and the angle is 0.917*15, about 13.75 degrees.
			mRumbleRotation = Quaternion.AngleAxis((1f - realT) * rumbleDegrees * Mathf.Sin(realT * rumbleWiggleCount * 2f * Mathf.PI), Vector3.forward);
		}
		mRumbleRotation = Quaternion.identity;
		mIsRumbling = false;
	}

	IEnumerator OrbitFlourish() {
		float lastTime = Time.realtimeSinceStartup;
		// The orbit starts from whatever offset the follow loop left.
		Vector3 relativePosition = mCamRoot.position - mRoot.position;
		float cosPitch = Mathf.Cos(orbitPitchDegrees * Mathf.Deg2Rad);
		float sinPitch = Mathf.Sin(orbitPitchDegrees * Mathf.Deg2Rad);
		while (true) {
			yield return null;
			float curTime = Time.realtimeSinceStartup;
			float dt = curTime - lastTime;
			lastTime = lastTime + dt;
			
			// t is a per-frame blend factor derived from orbitEasing and the real frame time.
			float t = Ease.AdjustRate(orbitEasing, dt);
			// Yaw step about world up: at 35 degrees per second and 1/60 s, about 0.58 degrees per
			// frame.
			Quaternion rotation = Quaternion.Euler(0f, orbitDegreesPerSecond * dt, 0f);				
			relativePosition = rotation * relativePosition;
			float distance = relativePosition.magnitude;
			// The distance moves the fraction t of the way toward orbitRadius.
			float lerpedDistance = distance + t * (orbitRadius - distance);
			relativePosition = lerpedDistance / distance * relativePosition;
			
			Vector3 humpFlatVector = relativePosition;
			humpFlatVector.y = 0;
			humpFlatVector.Normalize();
			// theta is the offset's current elevation above the horizontal plane.
			float theta = Vector3.Angle(humpFlatVector, relativePosition) * Mathf.Deg2Rad;

			// relativePosition.y equals lerpedDistance*sin(theta), so the target offset below has
			// length lerpedDistance at an elevation of orbitPitchDegrees.
			humpFlatVector *= cosPitch * lerpedDistance;
			humpFlatVector.y = relativePosition.y * sinPitch / Mathf.Sin(theta); // project, treating the relativePosition vector as having pitch as the hyp
			relativePosition = Vector3.Slerp(relativePosition, humpFlatVector, t);

			mCamRoot.position = mRoot.position + relativePosition;
			// The camera turns by the same yaw step as its position. It is then blended toward a
			// yaw-only rotation, gradually removing pitch and roll.
			rotation = rotation * mCamRoot.rotation;
			mCamRoot.rotation = Quaternion.Slerp(rotation, Quaternion.Euler(0f, rotation.eulerAngles.y, 0f), t);
			// The field of view moves the fraction t toward orbitFov each frame.
			mCamera.fieldOfView += t * (orbitFov - mCamera.fieldOfView);
		}
	}
	
	void StartModalCoroutine(IEnumerator handle) {
		if (mModal == null)
			mModal = StartCoroutine(handle);
	}
	
	bool ShouldOrbit {
		get {
			return TrackWorld.Inst && TrackWorld.Inst.state == TrackWorld.State.EndingFlourish;
		}
	}
	
	bool ShouldPullBack {
        get { 
            if (!BlackGuardMgr.Inst) {
                return false;
            }
            // After any trigger, the camera stays pulled back for restoreCameraDelaySeconds of
            // scaled time. Each new trigger restarts that window.
            if (mPullBackTime + restoreCameraDelaySeconds > Time.time) {
                return true;
            }
            //Check to make sure we're pulling back the camera as intended.
            foreach (BlackGuard guard in BlackGuardMgr.Inst.guards) {
                if (guard.ShouldTriggerCamera) {
                    mPullBackTime = Time.time;
                    return true;
                }
            }
            return false;
        }
    }
	
	void UpdatePullBackAmount() {
		if (ShouldPullBack)
			mPullBackAmount = Ease.Towards(mPullBackAmount, 1f, ratePullBack);
		else
			mPullBackAmount = Ease.Towards(mPullBackAmount, 0f, ratePullIn);
	}
	
	void UpdateAxis() {
		Vector3 velocity = mBody.velocity;
		// Pitch comes from vertical velocity, clamped to the range minRotX to maxRotX. For
		// example, velocity.y=5 gives -10. Yaw follows the horizontal heading.
		Vector3 euler = new Vector3(Mathf.Clamp(-velocityToAngle * velocity.y, minRotX, maxRotX), Mathf.Atan2(velocity.x, velocity.z) * Mathf.Rad2Deg, 0f);
		if (tiltEnabled) {
			// v=0.5 gives 0, v=0 gives 1 and v=1 gives -1. Cubing keeps the sign and softens small
			// inputs, so steer 0.5 yields an eighth of the tilt.
			float steer = 2f * (0.5f - mCycle.sampler.smoothedParam.v);
			euler.z = mActuator.NormalizedSpeed * tiltAmp * steer * steer * steer;
		}
		mAxisRotation = Ease.Towards(mAxisRotation, Quaternion.Euler(euler), axisEasing);
		mCamLocParent.rotation = mAxisRotation;
	}
	
	void ComputeCameraRoot(out Vector3 position, out Quaternion rotation) {
		// The pose blends near to far by speed, then toward the pull-out anchor by
		// mPullBackAmount. The rumble roll is applied last, in the camera's local frame.
		position = Vector3.Lerp(mCamNearLoc.position, mCamFarLoc.position, mActuator.NormalizedSpeed);
		position = Vector3.Lerp(position, mCamPullOutLoc.position, mPullBackAmount);
		
		rotation = Quaternion.Slerp(mCamNearLoc.rotation, mCamFarLoc.rotation, mActuator.NormalizedSpeed);
		rotation = Quaternion.Slerp(rotation, mCamPullOutLoc.rotation, mPullBackAmount) * mRumbleRotation;
	}
	
	float ComputeFieldOfView() {
		// Easing from the current field of view smooths sudden jumps, such as when boosting
		// starts.
		return Ease.Towards(mCamera.fieldOfView, ComputeRawFieldOfView(), fieldOfViewEasing);
	}
	
	float ComputeRawFieldOfView() {
		// Boosting overrides both the speed blend and the pull-back.
		if (mActuator.output.isBoosting) {
			return fovBoost; 
		}
		
		// With the defaults, speed 0.5 gives 80, and then a pull-back of 0.5 gives 62.5.
		float fov = Mathf.Lerp(fovNear, fovFar, mActuator.NormalizedSpeed);
		fov = Mathf.Lerp(fov, fovPulledBack, mPullBackAmount);
		return fov;
	}
}
