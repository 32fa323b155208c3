/*
 * Drives a rigidbody vehicle each physics step from input throttle and steering, and writes the
 * derived state to output. FixedUpdate clamps speed, measures drift, rights the body after it
 * stays flipped too long, keeps a short grounded grace period, eases traction and power, turns the
 * body, applies pending boost and jump impulses, scales the Vehicle's friction curves, steers
 * toward the sampler's flow direction, limits pitch and pushes away from ribbons. Jump and Boost
 * only queue impulses, which the next FixedUpdate applies. Start caches the components and
 * converts the easing rates in place.
 */
#region Using Directives

 using UnityEngine;

#endregion

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(ConfigurableJoint))]
[RequireComponent(typeof(Vehicle))]
[RequireComponent(typeof(RibbonSensor))]
public class CycleActuator : MonoBehaviour {
 [System.Serializable]
 public class Input {
  public float throttle;

  public float steering;
 }

 [System.Serializable]
 public class Output {
  public bool isGrounded;

  public bool isBreaking;

  public bool isBoosting;

  public float speed;

  public float unclampedSpeed;

  public float turning;

  public float power;

  public Vector3 groundNormal = Vector3.up;

  public float drift;
 }

 [System.Serializable]
 public class Engine {
  public float topSpeed = 90;

  public float topBoostSpeed = 120;

  public float minTurn = 10;

  public float maxTurn = 15;

  public float traction = 2;

  public float accel = 0.1f;

  public float flipSeconds = 3;

  public float throttleEasing = 0.75f;

  public float breakEasing = 0.9f;

  public float tractionEasing = 0.25f;

  public float driftFrictionRatio = 0.25f;
 }

 [System.Serializable]
 public class Thunks {
  public float flippedDotProductSlop = 0.1f;

  public float sidewaysFrictionAdjustment = 0.5f;

  public float steeringPenalty = 0.7f;

  public float driftingPenalty = 0.5f;

  public float dotCorrectionThreshold = 0.2f;

  public float flowCorrectionPower = 3000;

  public float ribbonForce = 12;

  public float maxSidewaysDrag = 100;

  public float minRotationX = -30;

  public float maxRotationX = 30;

  public float rotationCorrectionPower = 10;
 }

 [System.Serializable]
 public class Jumper {
  public float strength = 12.5f;

  public float yVelocityCap = 20;

  public float upAmount = 0.75f;

  public float degrees = 15;
 }

 [System.Serializable]
 public class Booster {
  public float strength = 10;

  public float duration = 3;
 }

 public Input input;

 public Output output;

 public Engine engine;

 public Thunks thunks;

 public Jumper jump;

 public Booster boost;

 public bool IsFlipped {
  get {
   // The slop of 0.1 counts the body as flipped once its up axis tilts more than about 84 degrees
   // from world up.
   return Vector3.Dot(mRoot.up, Vector3.up) < this.thunks.flippedDotProductSlop;
  }
 }

 public float NormalizedSpeed {
  get {
   // Because speed is clamped to topSpeed, the result stays in 0..1.
   return output.speed * mTopSpeedInv;
  }
 }

 public bool Jump() {
  // mJumpTicks blocks another jump for 3 fixed steps after one is queued.
  if (!output.isGrounded || mJumpTicks > 0 || output.isBoosting) {
   return false;
  }

  // An upAmount of 0.75 gives a direction 67.5 degrees above local forward, scaled by strength and
  // converted to world space.
  mJumpImpulse = mRoot.TransformDirection(jump.strength * Vector3.Slerp(Vector3.forward, Vector3.up, jump.upAmount));
  float yVelocity = mBody.velocity.y;
  // This applies only while already rising. Example: y velocity 15, impulse y 10, cap 20 trims the
  // impulse y to 5.
  if (yVelocity > 0 && yVelocity + mJumpImpulse.y > jump.yVelocityCap) {
   mJumpImpulse.y = jump.yVelocityCap - yVelocity;
  }

  SendMessage("OnJump", SendMessageOptions.DontRequireReceiver);
  mJumpTicks = 3;
  return true;
 }

 public bool Boost() {
  WheelHit frontWheelHit;
  if (!mCycle.GetFrontWheelHit(out frontWheelHit)) {
   return false;
  }

  // Requires front wheel contact. Calling again while boosting refreshes the direction and timer
  // without sending OnBoostBegin again.
  mBoostImpulse = boost.strength * frontWheelHit.forwardDir;
  mBoostTime = boost.duration;
  if (!output.isBoosting) {
   output.isBoosting = true;
   SendMessage("OnBoostBegin", SendMessageOptions.DontRequireReceiver);
  }
  return true;
 }

 private void Start() {
  mRoot = transform;
  mBody = rigidbody;
  mCycle = GetComponent<Vehicle>();
  mRibbonSensor = GetComponent<RibbonSensor>();

  // The easing fields are overwritten with their converted rates.
  engine.throttleEasing = Ease.AdjustRateFixed(engine.throttleEasing);
  engine.tractionEasing = Ease.AdjustRateFixed(engine.tractionEasing);
  engine.breakEasing = Ease.AdjustRateFixed(engine.breakEasing);

  mTopSpeedInv = 1 / engine.topSpeed;
  mInitialTraction = engine.traction;
  // Kept so drag can be zeroed on the ground and restored in the air.
  mAirDrag = mBody.drag;
 }

 private void FixedUpdate() {
  // Check if we have fallen over and if so, re-orient us upright
  Vector3 velocity = mBody.velocity;
  Vector3 localVelocity = mRoot.InverseTransformDirection(velocity);
  output.unclampedSpeed = velocity.magnitude;
  output.speed = Mathf.Clamp(output.unclampedSpeed, 0, engine.topSpeed);
  if (output.unclampedSpeed > 0) {
   velocity.y = 0;
   velocity.Normalize();

   Vector3 forward = mRoot.forward;
   forward.y = 0;
   forward.Normalize();
   // Zero when horizontal velocity matches the heading, 0.5 at 60 degrees, and clamped to 1 at 90
   // degrees or more.
   output.drift = Mathf.Clamp01(1 - Vector3.Dot(velocity, forward));

   if (output.unclampedSpeed > engine.topSpeed) {
    // Scales local velocity down to topSpeed. While boosting, speed is limited to topBoostSpeed
    // instead: with 90 and 120, a speed of 130 becomes 120 and a speed of 100 is left alone.
    localVelocity *= engine.topSpeed / output.unclampedSpeed;
    if (!output.isBoosting) {
     mBody.velocity = mRoot.TransformDirection(localVelocity);
    }
    else if (output.unclampedSpeed > engine.topBoostSpeed) {
     mBody.velocity = mRoot.TransformDirection(
      localVelocity * (engine.topBoostSpeed / engine.topSpeed));
    }
   }
  }
  else {
   output.drift = 0;
  }

  if (TrackWorld.Inst != null && TrackWorld.Inst.IsPlaying) {
   TrackWorld.Inst.playerDistance += output.unclampedSpeed * Time.deltaTime;
  }

  if (IsFlipped) {
   mFlipTime += Time.deltaTime;
  }
  else {
   mFlipTime = 0;
  }
  // After flipSeconds of continuous flip, roll is zeroed while pitch and yaw are kept.
  if (mFlipTime > engine.flipSeconds) {
   Vector3 euler = mBody.rotation.eulerAngles;
   euler.z = 0;
   mBody.MoveRotation(Quaternion.Euler(euler));
   mFlipTime = 0;
  }

  // Update the ground tick count
  if (mJumpTicks > 0) {
   --mJumpTicks;
  }
  // Wheel contact resets the count to 2, so a single airborne step still counts as grounded.
  if ((mCycle.CanDrive || mCycle.CanSteer) && !IsFlipped) {
   mGroundTicks = 2;
  }
  else if (mGroundTicks > 0) {
   --mGroundTicks;
  }
  output.isGrounded = (mGroundTicks > 0);
  // In the air, rotation is frozen and the stored air drag returns.
  mBody.freezeRotation = !output.isGrounded;
  mBody.drag = output.isGrounded ? 0 : mAirDrag;

  // Update our projected ground normal to reflect the surface our engine is supported by
  WheelHit anyWheelHit;
  if (mCycle.GetAnyWheelHit(out anyWheelHit)) {
   output.groundNormal = anyWheelHit.normal.normalized;
  }
  else {
   output.groundNormal = Vector3.up;
  }

  // If we're trying to slow down, stop applying the traction
  if (!output.isBoosting && input.throttle < 0) {
   // Traction drops to 0 once when braking starts. After that it eases back toward its initial
   // value by a tractionEasing fraction each step.
   if (!output.isBreaking) {
    output.isBreaking = true;
    engine.traction = 0;
   }
  }
  else {
   output.isBreaking = false;
   engine.traction += engine.tractionEasing * (mInitialTraction - engine.traction);
  }

  // Determine our turning speed based on our current speed and drift
  float turning = (1 - Mathf.Sqrt(output.drift)) * Mathf.Lerp(engine.minTurn, engine.maxTurn, 1 - NormalizedSpeed);
  mBody.MoveRotation(
   mBody.rotation * Quaternion.AngleAxis(input.steering * turning * Time.deltaTime, mRoot.up));
  output.turning = input.steering * (turning / engine.maxTurn);

  // Update boosting time and end it if expired
  if (output.isBoosting) {
   // Boost force is applied only when grounded, but the timer counts down in the air too.
   if (output.isGrounded) {
    mBody.AddForce(mBoostImpulse, ForceMode.Acceleration);
   }
   mBoostTime -= Time.deltaTime;
   if (mBoostTime < 0) {
    output.isBoosting = false;
    SendMessage("OnBoostEnd", SendMessageOptions.DontRequireReceiver);
   }
  }

  // A queued jump is applied once and cleared. In that step, friction and power are skipped.
  if (mJumpImpulse.sqrMagnitude > 0) {
   mBody.AddForce(mJumpImpulse, ForceMode.VelocityChange);
   mJumpImpulse.x = mJumpImpulse.y = mJumpImpulse.z = 0;
  }
  else if (output.isGrounded) {
   // Apply the friction curve based on our speed and drift state.
   WheelFrictionCurve curve = mCycle.frictionCurve;
   // Friction scale falls quadratically from 1 at rest to driftFrictionRatio at top speed: half
   // speed with 0.25 gives 0.8125. Sideways friction is halved again below.
   float drift = Mathf.Lerp(1, engine.driftFrictionRatio, NormalizedSpeed * NormalizedSpeed);
   curve.extremumValue = drift * mCycle.frictionCurve.extremumValue;
   curve.asymptoteValue = drift * mCycle.frictionCurve.asymptoteValue;
   mCycle.ForwardFriction(ref curve);
   curve.extremumValue = thunks.sidewaysFrictionAdjustment * curve.extremumValue;
   curve.asymptoteValue = thunks.sidewaysFrictionAdjustment * curve.asymptoteValue;
   mCycle.SidewaysFriction(ref curve);

   // Adjust our power depending on what we're doing
   if (input.throttle < 0) {
    // Braking removes a breakEasing fraction of power each step.
    output.power -= engine.breakEasing * output.power;
   }
   else if (input.throttle >= 0) {
    // Full steering scales target power by steeringPenalty and full drift by driftingPenalty. The
    // forces that follow apply quadratic drag in local x and z, with sideways drag clamped to
    // ±maxSidewaysDrag, then thrust of accel*topSpeed²*power.
    float steering = Mathf.Lerp(1, thunks.steeringPenalty, Mathf.Abs(input.steering));
    float drifting = Mathf.Lerp(1, thunks.driftingPenalty, output.drift);
    output.power += engine.throttleEasing * (input.throttle * drifting * steering - output.power);
   }

   // Slow down our sideways drag as we slow down
   mBody.AddRelativeForce(
    new Vector3(
     Mathf.Clamp(engine.traction * -localVelocity.x * Mathf.Abs(localVelocity.x),
      -thunks.maxSidewaysDrag, thunks.maxSidewaysDrag),
     0,
     engine.accel * -localVelocity.z * Mathf.Abs(localVelocity.z)),
    ForceMode.Acceleration);

   // Update our current acceleration and direction
   mBody.AddRelativeForce(
    new Vector3(
     0, 0, engine.accel * engine.topSpeed * engine.topSpeed * output.power),
    ForceMode.Acceleration);

   if (mCycle.sampler.hasSample) {
    Vector3 forward = mRoot.forward;
    forward.y = 0;
    forward.Normalize();
    float dot = Vector3.Dot(mCycle.sampler.direction, forward);
    // Correction starts when heading is more than about 78 degrees off the flow (dot below 0.2)
    // and is squared. A dot of -0.4 gives 0.5, then 0.25, so 750 degrees per second at the default
    // power. The sign of the cross product's y picks the turn direction.
    if (dot < thunks.dotCorrectionThreshold) {
     float correction = Mathf.InverseLerp(thunks.dotCorrectionThreshold, -1, dot);
     correction *= correction;
     Quaternion rotation;
     if (Vector3.Cross(mCycle.sampler.direction, forward).y > 0) {
      rotation = Quaternion.AngleAxis(-thunks.flowCorrectionPower * correction * Time.deltaTime, mRoot.up);
     }
     else {
      rotation = Quaternion.AngleAxis(thunks.flowCorrectionPower * correction * Time.deltaTime, mRoot.up);
     }
     mBody.MoveRotation(mBody.rotation * rotation);
    }
   }
  }

  Vector3 euler2 = mBody.rotation.eulerAngles;
  // Maps pitch from 0..360 to -180..180 so the ±30 limits compare correctly. The pitch is then
  // nudged back at rotationCorrectionPower degrees per second.
  if (euler2.x > 180) {
   euler2.x -= 360;
  }
  if (euler2.x > thunks.maxRotationX) {
   euler2.x -= Time.deltaTime * thunks.rotationCorrectionPower;
   mBody.MoveRotation(Quaternion.Euler(euler2));
  }
  else if (euler2.x < thunks.minRotationX) {
   euler2.x += Time.deltaTime * thunks.rotationCorrectionPower;
   mBody.MoveRotation(Quaternion.Euler(euler2));
  }

  if (mRibbonSensor.IsColliding) {
   // Pushes along the sensor's XZ direction, negated unless the ribbon is to the right, with
   // strength scaled by normalized speed.
   int dir = mRibbonSensor.RelativeLocation != RibbonSensor.Location.ToTheRight ? -1 : 1;
   mBody.AddForce(dir * thunks.ribbonForce * NormalizedSpeed * mRibbonSensor.DirectionXZ, ForceMode.VelocityChange);
  }
 }

 private Transform mRoot;

 private Rigidbody mBody;

 private Vehicle mCycle;

 private RibbonSensor mRibbonSensor;

 private float mTopSpeedInv;

 /// <summary>
 /// Grounded grace counter, reset to 2 on wheel contact.
 /// </summary>
 private int mGroundTicks;

 private int mJumpTicks;

 private float mInitialTraction;

 private float mAirDrag;

 /// <summary>
 /// Seconds spent continuously flipped. It resets when upright or after righting the body.
 /// </summary>
 private float mFlipTime;

 private float mBoostTime;

 private Vector3 mBoostImpulse = Vector3.zero;

 /// <summary>
 /// Set by Jump and zeroed once applied. A nonzero value marks a pending jump.
 /// </summary>
 private Vector3 mJumpImpulse = Vector3.zero;
}
