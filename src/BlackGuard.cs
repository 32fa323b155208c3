/*
 * Drives an AI light cycle that chases the player's cycle along the track. OnRibbonReady registers
 * the guard with BlackGuardMgr and destroys it if refused, rolls per-guard rates, and caches the
 * player's Vehicle and CycleActuator from CycleStatus. FixedUpdate returns early until that setup
 * is done. Each physics step it measures track progress against the player with PoleDiff, picks
 * behind, around or ahead, eases its speed toward a multiple of the player's speed, steers, pushes
 * the body, and drains energy while touching a ribbon. Removal for falling behind, running out of
 * energy or leaving the player's neighbourhood goes through KillSilently.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Ribbon))]
[RequireComponent(typeof(RibbonSensor))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Vehicle))]
public class BlackGuard : MonoBehaviour
{
  /// <summary>
  /// True only when the guard trails the player on the track and is between 5 units (25 squared)
  /// and cameraTriggerDistance away. Comparing squared lengths avoids a square root; with 16 the
  /// band is 25 &lt; d² &lt; 256.
  /// </summary>
  public bool ShouldTriggerCamera
  {
    get
    {
      if (mCycle.sampler.polePosition < pCycle.sampler.polePosition)
      {
        Vector3 d = mCycle.transform.position - pCycle.transform.position;
        float l = d.sqrMagnitude;
        return 25.0f < l && l < cameraTriggerDistance * cameraTriggerDistance;
      }
      return false;
    }
  }
  /// <summary>
  /// Noise output p maps to 0.5 + 0.125p with outScale 0.25, and SteerTowards uses it as a
  /// wandering target value of sampler v.
  /// </summary>
  public float RandomV
  {
    get { return 0.5f + 0.5f * outScale * perlinNoise.Perlin(inScale * Time.time); }
  }
  public float DeltaAngle
  {
    get { return mDeltaAngle; }
  }
  public float Speed
  {
    get { return mSpeed; }
  }
  public Vehicle Cycle 
  {
    get { return mCycle; }
  }
  public Ribbon Ribbon
  {
    get { return mRibbon; }
  }

  public Noise perlinNoise;

  /// <summary>
  /// Rolled once per guard in OnRibbonReady from the matching min/max fields, so guards differ in
  /// how they pace the player.
  /// </summary>
  private float mRateBehind;
  private float mRateAhead;
  private float mRateAround;

  private float mAccel;

  public float minRateBehind = 1.5f;
  public float maxRateBehind = 2;

  public float minRateAhead = 0.1f;
  public float maxRateAhead = 0.2f;

  public float minRateAround = 0.95f;
  public float maxRateAround = 1.05f;

  public float minAccel = 0.4f;
  public float maxAccel = 0.6f;

  public float minIdleSpeed = 10.0f;
  public float maxIdleSpeed = 20.0f;

  public float pursuitBias   = 1.0f;
  public float randomBias    = 1.0f;
  public float aheadBias     = 0.05f;
  public float behindBias    = 0.1f;
  public float cameraTriggerDistance = 16.0f;
  public float inScale       = 0.2f;
  public float outScale      = 0.25f;

  public float energy = 1.0f;
  public float minRibbonDamagePerSecond = 4.0f;
  public float maxRibbonDamagePerSecond = 8.0f;
  public float ribbonForce = 10.0f;

  private Rigidbody mBody;
  private Transform mRoot;
  private RibbonSensor mRibbonSensor;
  private Vehicle mCycle; 

  private CycleActuator pActuator;
  private Vehicle pCycle;

  private Ribbon mRibbon;
  private float mSpeed;
  private float mIdleSpeed;
  private float mDeltaAngle;

	public enum RelativeLocation
	{
		BehindPlayer,
		AroundPlayer,
		AheadOfPlayer
	}

	void OnDisable()
	{
		if (BlackGuardMgr.Inst)
			BlackGuardMgr.Inst.Unregister( this );
	}

  void OnRibbonReady()
  {
		// Counted before registration, so a guard the manager refuses is still included in the
		// spawn total.
		AchievementMgr.Inst.SpawnedBlackGuard();

    mBody = rigidbody;
    mRoot = transform;
    mRibbon = GetComponent<Ribbon>();
    mCycle = GetComponent<Vehicle>();
    mRibbonSensor = GetComponent<RibbonSensor>();

		if( BlackGuardMgr.Inst )
		{
			// A full manager returns false, and the guard removes itself before any other setup.
			if ( !BlackGuardMgr.Inst.Register( this ) )
			{
				Destroy (gameObject);
				return;
			}
		}
		
    mAccel      = UnityEngine.Random.Range(minAccel, maxAccel);

    mRateBehind = UnityEngine.Random.Range(minRateBehind, maxRateBehind);
    mRateAhead  = UnityEngine.Random.Range(minRateAhead, maxRateAhead);
    mIdleSpeed  = UnityEngine.Random.Range(minIdleSpeed, maxIdleSpeed);
    mRateAround = UnityEngine.Random.Range(minRateAround, maxRateAround);

    mAccel = Ease.AdjustRateFixed(mAccel);

    GameObject obj   = CycleStatus.Inst.gameObject;
    pCycle   = (Vehicle)obj.GetComponent(typeof(Vehicle));
    pActuator = (CycleActuator)obj.GetComponent(typeof(CycleActuator));

    perlinNoise.RandomizeSeed();

    // Keeps the guard's own ribbon from acting on its own cycle.
    mCycle.IgnoreRibbon(mRibbon);
  }

  void FixedUpdate()
  {
    if (!mCycle || !pCycle || !mCycle.sampler.hasSample)
      return;

    // Positive when the guard is ahead of the player, in pole units.
    float pole = PoleDiff(mCycle.sampler.polePosition, pCycle.sampler.polePosition);    
    
    // More than one pole unit behind: removed without any kill messages.
    if( pole < -1.0f )
    {
      KillSilently();
      return;
    }

    // With aheadBias 0.05, pole -0.02 is behind, 0.03 is around and 0.2 is ahead.
    RelativeLocation location = RelativeLocation.AroundPlayer;
    if (pole < 0.0f)
      location = RelativeLocation.BehindPlayer;
    else if (pole > aheadBias)
      location = RelativeLocation.AheadOfPlayer;

    if (mCycle.sampler.hasSample && mCycle.AnyWheelGrounded)
    {
			switch (location)
			{
			case RelativeLocation.BehindPlayer:
				{
					float t = Mathf.Clamp01(-pole / behindBias);
					float u = Mathf.Lerp(1.0f, mRateBehind, t);
					// Exponential smoothing toward u times the player's speed, where u rises from
					// 1 at the player to mRateBehind at behindBias behind. For example, pole -0.05
					// with behindBias 0.1 and mRateBehind 1.8 gives t 0.5 and u 1.4.
					mSpeed = (1.0f - mAccel) * mSpeed + mAccel * u * pActuator.output.speed;
				}
				break;
			case RelativeLocation.AheadOfPlayer:
				mSpeed = (1.0f - mAccel) * mSpeed + mAccel * mRateAhead * pActuator.output.speed;
				break;
			case RelativeLocation.AroundPlayer:
				mSpeed = (1.0f - mAccel) * mSpeed + mAccel * mRateAround * pActuator.output.speed;
				break;
      }

      Vector3 desired = mCycle.sampler.direction;
      // Only when ahead does it also turn toward the player's v; the random target always applies.
      if (location == RelativeLocation.AheadOfPlayer)
        SteerTowards(ref desired, pCycle.sampler.smoothedParam.v, pursuitBias);
      SteerTowards(ref desired, RandomV, randomBias);

      Vector3 facing = mRoot.forward;
      // The rotation snaps to the desired heading, and facing was read first so the angle below
      // compares the old and new headings.
      mBody.MoveRotation(Quaternion.LookRotation(desired));

      desired.y = 0.0f;
      facing.y = 0.0f;
      desired.Normalize();
      // Signed turn in radians in the XZ plane, between -pi and pi.
      mDeltaAngle = Mathf.DeltaAngle(Mathf.Atan2(facing.z, facing.x) * Mathf.Rad2Deg, Mathf.Atan2(desired.z, desired.x) * Mathf.Rad2Deg) * Mathf.Deg2Rad;

      // Velocity error toward at least idle speed along the heading. A Force of mass times this
      // error changes velocity by the error per second, and vertical motion is left to the
      // downward push.
      Vector3 dv = -mBody.velocity + Mathf.Max(mSpeed, mIdleSpeed) * desired;
      dv.y = 0.0f;
      Vector3 force = mBody.mass * dv;
      mBody.AddForce(force, ForceMode.Force);
    }

    // Extra downward acceleration applied every step, grounded or not.
    mBody.AddForce(new Vector3(0.0f, -50.0f, 0.0f), ForceMode.Acceleration);
    if (mRibbonSensor.IsColliding)
    {
      // Perpendicularity is 0 when moving along the ribbon and 1 when crossing it square, and
      // damage scales from min to max with it. Crossing square at 8 per second drains full energy
      // in 0.125 s.
      float perpendicularity = 1.0f - Mathf.Abs(Vector3.Dot(mRoot.forward, mRibbonSensor.RibbonTransform.forward));
      float damage = Mathf.Lerp(minRibbonDamagePerSecond, maxRibbonDamagePerSecond, perpendicularity);
      energy = Mathf.Clamp01(energy - damage * Time.deltaTime);

      if (energy <= 0.0f)
      {
				// Kill messages go out only while the track is playing, but the guard is removed
				// either way.
				if( TrackWorld.Inst.IsPlaying )
				{
					CycleStatus.Inst.SendMessage( "OnBlackGuardKill", this, SendMessageOptions.DontRequireReceiver );
					SendMessage( "OnDeres", SendMessageOptions.DontRequireReceiver );
				}
				KillSilently();
      }
      else
      {
        // Pushed along the sensor's XZ direction as an instant velocity change, with the sign set
        // by which side the ribbon is on.
        int dir = (mRibbonSensor.RelativeLocation == RibbonSensor.Location.ToTheRight) ? 1 : -1;

        mBody.AddForce(dir * ribbonForce * mRibbonSensor.DirectionXZ, ForceMode.VelocityChange);
      }
    }
  }

  void OnTriggerExit(Collider c)
  {
    if (c.name == "PlayerNeighborhood")
      KillSilently();
  }

  void KillSilently()
  {
    // Unregisters first so the manager frees the slot before the object goes; the later Unregister
    // from OnDisable then finds nothing.
    BlackGuardMgr.Inst.Unregister( this );
    Destroy(gameObject);
  }

  void SteerTowards(ref Vector3 dir, float v, float bias)
  {
    // Turns dir toward one of its XZ perpendiculars, with the side picked by the sign of dv. The
    // fraction is |bias*dv|, which Slerp clamps to 1 (a full quarter turn).
    float dv = v - mCycle.sampler.smoothedParam.v;
    Vector3 t;
    if (dv > 0)
      t = Vector3.Cross(Vector3.up, dir);
    else
      t = Vector3.Cross(dir, Vector3.up);

    dir = Vector3.Slerp(dir, t, Mathf.Abs(bias * dv));
  }

  float PoleDiff(float targetPolePosition, float refPolePosition)
  {
    // Modular version
    if ( Game.Inst.CurrTrack.IsArena )
    {
      float simpleDiff = targetPolePosition - refPolePosition;
      float modDiff = targetPolePosition > refPolePosition ? 
        simpleDiff - Game.Inst.CurrTrack.bootstrapMods.Count : 
        Game.Inst.CurrTrack.bootstrapMods.Count + simpleDiff;
    
      return Mathf.Abs( simpleDiff ) < Mathf.Abs( modDiff ) ? simpleDiff : modDiff;
    }
    return targetPolePosition - refPolePosition;
  }
}
