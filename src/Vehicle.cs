/*
 * Builds the wheel colliders of a four-wheeled rigidbody and smooths the track flow-field sample
 * it reads each physics step. Start sets the centre of mass, builds a friction curve from the
 * Friction settings and then creates the wheels, so the curve exists before the wheels copy it.
 * FixedUpdate samples the TrackSensor, keeps the last sample when none is found and blends it into
 * smoothed values. Other members report wheel contact and push friction or ribbon collision
 * settings to every wheel.
 */
using UnityEngine;

[RequireComponent(typeof(TrackSensor))]
[RequireComponent(typeof(Rigidbody))]
public class Vehicle : MonoBehaviour
{
    public struct Wheel
    {
        public WheelCollider collider;
        public Transform root;
    }

    [System.Serializable]
    public class Suspension
    {
        public float offset = 0.35f;
        public float range = 0.1f;
        public float damp = 50;
        public float springFront = 18500;
        public float springRear = 9250;
        public float wheelRadius = 0.43f;
    }

    [System.Serializable]
    public class Friction
    {
        public float extremumSlip = 1;
        public float extremumValue = 50;
        public float asymptoteSlip = 2;
        public float asymptoteValue = 25;
        public float stiffness = 1;
    }

    [System.Serializable]
    public class Sampler
    {
        public bool hasSample;
        public Vector3 direction;
        public UV param;
        public float smoothing;
        public Vector3 smoothedDirection;
        public UV smoothedParam;
        public float polePosition;
    }

    public Suspension suspension;
    public Friction friction;
    public Sampler sampler;
    public Collider chasisCollider;
    public WheelFrictionCurve frictionCurve;

    public Vector3 Position {
        get { return mBody.position; }
    }

    /// <summary>
    /// True when any wheel touches ground: CanDrive checks the two front wheels and CanSteer the
    /// two rear wheels.
    /// </summary>
    public bool AnyWheelGrounded {
        get { return CanDrive || CanSteer; }
    }

    public bool CanDrive {
        get {
            return mFrontLeftWheel.collider.isGrounded ||
                   mFrontRightWheel.collider.isGrounded;
        }
    }

    public bool CanSteer {
        get {
            return mBackLeftWheel.collider.isGrounded ||
                   mBackRightWheel.collider.isGrounded;
        }
    }

    public int solverIters = 12;

    private Transform mRoot;
    private Rigidbody mBody;

    private Wheel mFrontLeftWheel;
    private Wheel mFrontRightWheel;
    private Wheel mBackLeftWheel;
    private Wheel mBackRightWheel;
    private TrackSensor mSensor;

    private float mSmoothingRate;

    /// <summary>
    /// The || short-circuits, so the left wheel's hit is returned when it is grounded and the right
    /// one is queried only otherwise; with neither grounded the result is false.
    /// </summary>
    public bool GetFrontWheelHit(out WheelHit hit)
    {
        return mFrontLeftWheel.collider.GetGroundHit(out hit) ||
               mFrontRightWheel.collider.GetGroundHit(out hit);
    }

    /// <summary>
    /// Checks wheels in the order front left, front right, back left, back right and returns the
    /// hit of the first grounded one.
    /// </summary>
    public bool GetAnyWheelHit(out WheelHit hit)
    {
        return mFrontLeftWheel.collider.GetGroundHit(out hit) ||
               mFrontRightWheel.collider.GetGroundHit(out hit) ||
               mBackLeftWheel.collider.GetGroundHit(out hit) ||
               mBackRightWheel.collider.GetGroundHit(out hit);
    }

    /// <summary>
    /// WheelFrictionCurve is a struct, so each wheel receives its own copy of the curve.
    /// </summary>
    public void ForwardFriction(ref WheelFrictionCurve newFriction)
    {
        mFrontLeftWheel.collider.forwardFriction = newFriction;
        mFrontRightWheel.collider.forwardFriction = newFriction;
        mBackLeftWheel.collider.forwardFriction = newFriction;
        mBackRightWheel.collider.forwardFriction = newFriction;
    }

    public void SidewaysFriction(ref WheelFrictionCurve newFriction)
    {
        mFrontLeftWheel.collider.sidewaysFriction = newFriction;
        mFrontRightWheel.collider.sidewaysFriction = newFriction;
        mBackLeftWheel.collider.sidewaysFriction = newFriction;
        mBackRightWheel.collider.sidewaysFriction = newFriction;
    }

    public void IgnoreRibbon(Ribbon ribbon)
    {
        ribbon.IgnoreCollisionsWith(mFrontLeftWheel.collider);
        ribbon.IgnoreCollisionsWith(mFrontRightWheel.collider);
        ribbon.IgnoreCollisionsWith(mBackLeftWheel.collider);
        ribbon.IgnoreCollisionsWith(mBackRightWheel.collider);
        ribbon.IgnoreCollisionsWith(chasisCollider);
    }

    private void Start()
    {
        mSensor = GetComponent<TrackSensor>();
        mRoot = transform;
        mBody = rigidbody;

        // Needs a child named CenterOfMass; its local position becomes the rigidbody's centre of
        // mass.
        mBody.centerOfMass = mRoot.Find("CenterOfMass").localPosition;
        mBody.solverIterationCount = solverIters;

        frictionCurve = new WheelFrictionCurve();
        frictionCurve.extremumSlip = friction.extremumSlip;
        frictionCurve.extremumValue = friction.extremumValue;
        frictionCurve.asymptoteSlip = friction.asymptoteSlip;
        frictionCurve.asymptoteValue = friction.asymptoteValue;
        frictionCurve.stiffness = friction.stiffness;

        // Positive offsets make the right wheels and negative ones the left; front wheels get
        // springFront and rear wheels springRear.
        mFrontRightWheel = SetupWheel(true, suspension.offset);
        mFrontLeftWheel  = SetupWheel(true, -suspension.offset);
        mBackRightWheel  = SetupWheel(false, suspension.offset);
        mBackLeftWheel   = SetupWheel(false, -suspension.offset);

        mSmoothingRate = Ease.AdjustRateFixed(1 - sampler.smoothing);
    }

    private void FixedUpdate()
    {
        Vector3 direction;
        UV param;

        // When no sample is found the previous direction and param stay in place, so the smoothing
        // below keeps easing toward the last valid sample.
        sampler.hasSample = mSensor.SampleFlowField(out direction, out param);

        if (sampler.hasSample) {
            sampler.direction = direction;
            sampler.param = param;
        }

        // Exponential smoothing: with a rate of 0.25 and a steady u of 1 starting from 0, smoothed
        // u goes 0.25, then 0.4375, then 0.578125.
        sampler.smoothedParam.u = mSmoothingRate * sampler.param.u +
            (1 - mSmoothingRate) * sampler.smoothedParam.u;

        sampler.smoothedParam.v = mSmoothingRate * sampler.param.v +
            (1 - mSmoothingRate) * sampler.smoothedParam.v;

        sampler.smoothedDirection = Vector3.Slerp(sampler.smoothedDirection,
            sampler.direction, mSmoothingRate);

        // Pole position uses the raw u, not the smoothed one, and is updated only when the
        // sensor's mod object is present.
        if (mSensor.mod) {
            sampler.polePosition = mSensor.mod.PolePosition(sampler.param.u);
        }
    }

    void OnDrawGizmos()
    {
        if (sampler.hasSample) {
            Gizmos.color = Color.magenta;

            GizmoUtil.DrawArrow(mRoot.position, sampler.direction, 2.5f);
        }
    }

    /// <summary>
    /// Creates a child named Right or Left under FrontAxel or RearAxel, offset along local X, with
    /// a WheelCollider set up from the suspension settings and the sideways friction curve; forward
    /// friction keeps the collider's default.
    /// </summary>
    private Wheel SetupWheel(bool isFront, float offsetX)
    {
        Transform axel = mRoot.Find(isFront ? "FrontAxel" : "RearAxel");

        GameObject rt = new GameObject(offsetX > 0 ? "Right" : "Left");

        Wheel w;
        w.root = rt.transform;
        w.root.parent = axel;
        w.root.localPosition = new Vector3(offsetX, 0, 0);
        w.root.localRotation = Quaternion.identity;

        w.collider = rt.AddComponent<WheelCollider>();

        w.collider.suspensionDistance = suspension.range;
        // JointSpring is a struct, so it is read, changed and assigned back; editing the copy
        // alone would leave the collider unchanged.
        JointSpring spring = w.collider.suspensionSpring;

        if (isFront) {
            spring.spring = suspension.springFront;
        } else {
            spring.spring = suspension.springRear;
        }

        spring.damper = suspension.damp;
        w.collider.suspensionSpring = spring;
        w.collider.sidewaysFriction = frictionCurve;
        w.collider.radius = suspension.wheelRadius;

        return w;
    }
}
