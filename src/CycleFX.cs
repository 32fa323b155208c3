/*
 * Builds and animates the visible rider and cycle of a car driven by a CycleActuator or, failing
 * that, a BlackGuard. Start picks the pose and de-res prefabs from the guard flag, gender and a
 * random roll, tints coloured guards from the palette, freezes the lean clip as a pose dial and
 * announces the pose with OnPoseReady. Each frame the found driver sets lean and the boost, fall
 * and landing blends, LateUpdate spins the wheels by speed, and ribbon messages fire sparks and
 * ease an accent colour up and back to black.
 */
using UnityEngine;

// An object attached to a car uses Message to notify the car of events. 
public class CycleFX : MonoBehaviour
{
    // Frustratingly, these pieces of the pose aren't named consistently.
    // While we might expect to be able to say:
    //      mPoseJoint.Find("FrontWheel").localRotation *= rotation
    // We actually have to say:
    //      mPoseJoint.Find("tl_r_v_m_lightBikeStandard:dx_c_root/tl_r_v_m_lightBikeStandard:def_c_wheelFront").localRotation *= rotation

    public const string FrontWheelName = "tl_r_v_m_lightBikeStandard:dx_c_root/tl_r_v_m_lightBikeStandard:def_c_wheelFront";
    public const string BackWheelName = "tl_r_v_m_lightBikeStandard:dx_c_root/tl_r_v_m_lightBikeStandard:def_c_wheelRear";
    public const string ChasisName = "tl_r_v_m_lightBikeStandard:dx_c_root/tl_r_v_m_lightBikeStandard:def_main";

    /// <summary>
    /// Mesh paths under the pose joint whose materials DupMaterialSetColor copies and tints.
    /// </summary>
    public const string CycleMeshName = "tl_r_v_m_lightBikeStandard:grp_program/tl_r_v_m_lightBikeStandard:grp_bike/tl_r_v_m_lightBikeStandard:bike_m_standard";
    public const string RiderMeshName = "tl_r_v_m_lightBikeStandard:grp_program/tl_r_v_m_lightBikeStandard:grp_body/tl_r_v_m_lightBikeStandard:grp_body_m_gladiator/tl_r_v_m_lightBikeStandard:body_m_gladiator";
    public const string HelmetMeshName = "tl_r_v_m_lightBikeStandard:grp_program/tl_r_v_m_lightBikeStandard:grp_hat/tl_r_v_m_lightBikeStandard:grp_hat_m_gladiatorBike/tl_r_v_m_lightBikeStandard:hat_m_gladiatorBike";
    
    /// <summary>
    /// States of the pose clips, looked up by name in Start; lean is held at speed 0 and steered
    /// through normalizedTime.
    /// </summary>
    struct Animations
    {
        public AnimationState lean;
        public AnimationState boost;
        public AnimationState fall;
        public AnimationState land;
    }

    public Animation    playerPosePrefab;
    public GameObject   playerDeresPrefab;

    public Animation    guardPosePrefab;
    public GameObject   guardDeresPrefab;

    public Animation    femalePosePrefab;
    public GameObject   femaleDeresPrefab;

    public Transform    ribbonSparksPrefab;
    public Transform    poseRoot;
    public Transform    ribbonSparksRoot;
    public AudioSource  ribbonHitSound;
    public Material     accentMaterial;

    /// <summary>
    /// leanEasing and accentRate are Ease.Towards rates: the share of the remaining gap closed in
    /// one second.
    /// </summary>
    public float        leanEasing                  = 0.5f;
    public float        metersToRotationRatio       = 1.0f;
    public float        driftLeaning                = 10.0f;
    /// <summary>
    /// Share of the body velocity handed to the spark emitters, so sparks carry part of the car's
    /// motion.
    /// </summary>
    public float        ribbonEmitterVelocityScale  = 0.5f;
    public Color        accentColor                 = Color.red;
    public float        accentRate = 0.95f;

    Animation           mPose;
    Transform           mPoseJoint;
    Transform           mBackWheel;
    Transform           mFrontWheel;
    CycleActuator       mActuator;
    BlackGuard          mBlackGuard;
    Quaternion          mWheelRotation      = Quaternion.identity;
    Animations          mAnims;
    Rigidbody           mBody;
    Transform           mRoot;

    ParticleEmitter[]   mRibbonSparkEmitters;

    /// <summary>
    /// Set on every airborne frame and cleared when the landing clip plays on touching down.
    /// </summary>
    bool                mWantLandingAnim;

    GameObject          mDeresPrefab;

    /// <summary>
    /// Palette slot of a tinted guard, or -1 when it keeps its own materials; OnDeres reuses it so
    /// the de-res pieces match.
    /// </summary>
    int                 mPaletteIndex       = -1;

    /// <summary>
    /// Edge flags so the boost and fall blends start only on the frame that state begins.
    /// </summary>
    bool                mWasBoosting;
    bool                mWasFalling;

    /// <summary>
    /// mAccentColor eases toward mAccentTarget each Update; the ribbon messages switch the target.
    /// </summary>
    Color               mAccentColor = Color.black;
    Color               mAccentTarget = Color.black;

    public void Start()
    {
        mBody = rigidbody;
        mRoot = transform;

        mActuator   = GetComponent<CycleActuator>();

        // Without an actuator the car is treated as guard-driven, and Update and LateUpdate read
        // mBlackGuard instead.
        if( !mActuator )
        {
            mBlackGuard = GetComponent<BlackGuard>();
        }

        Animation basePose;
        bool isColored = false;

        if( mBlackGuard )
        {
            // && binds tighter than ||, so arenas always take this branch; elsewhere it needs
            // isBlackGuard set and a roll under 0.9, about nine times in ten.
            if( Game.Inst.CurrTrack.IsArena || CustomizationMgr.Inst.isBlackGuard && Random.value < 0.9f ) // usually use player pose
            {
                isColored = true;

                switch ( CustomizationMgr.Inst.gender )
                {
                    case CustomizationMgr.Gender.Male:
                    {
                        basePose     = playerPosePrefab;
                        mDeresPrefab = playerDeresPrefab;   
                        break;
                    }

                    // default shares the Female block, so any gender other than Male gets the
                    // female prefabs.
                    default:
                    case CustomizationMgr.Gender.Female:
                    {
                        basePose     = femalePosePrefab;
                        mDeresPrefab = femaleDeresPrefab;   
                        break;
                    }
                }
            }
            else
            {
                basePose     = guardPosePrefab;
                mDeresPrefab = guardDeresPrefab;
            }
        }
        else if( CustomizationMgr.Inst.isBlackGuard )
        {
            // A player car uses the guard model whenever isBlackGuard is set, whatever the gender.
            basePose     = guardPosePrefab;
            mDeresPrefab = guardDeresPrefab;
        }
        else
        {
            switch ( CustomizationMgr.Inst.gender )
            {
                case CustomizationMgr.Gender.Male:
                {
                    basePose     = playerPosePrefab;
                    mDeresPrefab = playerDeresPrefab;   
                    break;
                }

                default:
                case CustomizationMgr.Gender.Female:
                {
                    basePose     = femalePosePrefab;
                    mDeresPrefab = femaleDeresPrefab;   
                    break;
                }
            }
        }

        mPose = Instantiate( basePose , poseRoot.position , poseRoot.rotation ) as Animation;

        mPoseJoint = mPose.transform;
        mPoseJoint.parent = poseRoot;

        if( mBlackGuard )
        {
            if( isColored )
            {
                // Random.Range on ints excludes the top, so the index stays inside the palette.
                mPaletteIndex = Random.Range( 0 , CustomizationMgr.Inst.palette.Length );
                Color  mainColor = CustomizationMgr.Inst.palette[ mPaletteIndex ];
                Ribbon ribbon    = GetComponent<Ribbon>();

                // The ribbon material is copied before tinting, so the shared asset keeps its
                // colour.
                ribbon.ribbonMaterial = new Material( ribbon.ribbonMaterial );
                ribbon.ribbonMaterial.SetColor( "_GlowColor" , mainColor );

                // These run after mPoseJoint is set, since DupMaterialSetColor looks the meshes up
                // under it.
                DupMaterialSetColor( CycleMeshName  , mainColor );
                DupMaterialSetColor( RiderMeshName  , mainColor );
                DupMaterialSetColor( HelmetMeshName , mainColor );
            }
            else
            {
                mPaletteIndex = -1;
            }
        }

        mFrontWheel = mPoseJoint.Find( FrontWheelName );
        mBackWheel = mPoseJoint.Find( BackWheelName );

        mAnims.lean = mPose["lean"];
        mAnims.boost = mPose["boost"];
        mAnims.fall = mPose["falling"];
        mAnims.land = mPose["landing"];

        mAnims.lean.speed = 0.0f; // Freeze the lean time; we use normalizedTime to control it

        mAnims.lean.normalizedTime = 0.5f; // Neutral pose
        mPose.Play(mAnims.lean.name);

        if( ribbonSparksPrefab )
        {
            Transform sparks = Instantiate( ribbonSparksPrefab , ribbonSparksRoot.position , ribbonSparksRoot.rotation ) as Transform;
            sparks.parent = ribbonSparksRoot;

            // Gathered once so OnRibbonEnter can fire every emitter; stays null when no spark
            // prefab is set.
            mRibbonSparkEmitters = sparks.GetComponentsInChildren<ParticleEmitter>();
        }

        SendMessage( "OnPoseReady" , mPoseJoint , SendMessageOptions.DontRequireReceiver );
    }

    void Update()
    {
        if( mActuator )
        {
            UpdateFromActuator();
        }
        else
        {
            UpdateFromBlackGuard();
        }

        if( accentMaterial )
        {
            // Update accent
            // Accent Colors comes from the outside
            // so we can embed it here.
            mAccentColor = Ease.Towards( mAccentColor , mAccentTarget , accentRate );

            accentMaterial.SetColor( "_AccentColor" , mAccentColor );
        }
    }

    void LateUpdate()
    {
        if ( mActuator )
        {
            // Degrees this frame are ratio × speed × deltaTime; ratio 1, speed 30 and a 0.02 s
            // frame add 0.6 degrees to the spin.
            mWheelRotation *= Quaternion.Euler( metersToRotationRatio * mActuator.output.speed * Time.deltaTime , 0 , 0 );
        }
        else
        {
            mWheelRotation *= Quaternion.Euler( metersToRotationRatio * mBlackGuard.Speed * Time.deltaTime , 0 , 0 );
        }

        mBackWheel.localRotation *= mWheelRotation;
        mFrontWheel.localRotation *= mWheelRotation;
    }

    void OnDisable() // if the bike is destroyed we need to reset the accent tank
    {
        if( accentMaterial )
        {
            accentMaterial.SetColor( "_AccentColor" , Color.black );
        }
    }

    void OnDeres()
    {
        // The de-res object spawns at the car's current pose; mDeresPrefab and mPoseJoint then
        // point at this instance, so the tinting below acts on it.
        mDeresPrefab = Instantiate( mDeresPrefab , mRoot.position , mRoot.rotation ) as GameObject;
        mPoseJoint = mDeresPrefab.transform.Find("pose");

        if( mBlackGuard && mPaletteIndex > -1 )
        {
            Color mainColor = CustomizationMgr.Inst.palette[ mPaletteIndex ];
            DupMaterialSetColor( RiderMeshName , mainColor );
            DupMaterialSetColor( HelmetMeshName , mainColor );

            Material generalGlowDeresMaterial = null;

            // One tinted copy of the first mesh renderer's material is made and given to every
            // mesh renderer, so all pieces glow alike.
            foreach( var meshRenderer in mDeresPrefab.transform.GetComponentsInChildren<MeshRenderer>() )
            {
                if( generalGlowDeresMaterial == null )
                {
                    generalGlowDeresMaterial = new Material( meshRenderer.sharedMaterial );
                    generalGlowDeresMaterial.SetColor( "_GlowColor" , mainColor );
                    generalGlowDeresMaterial.SetColor( "_AccentColor" , Color.black );
                }

                meshRenderer.sharedMaterial = generalGlowDeresMaterial;
            }
        }
    }

    void OnRibbonEnter()
    {
        ribbonHitSound.Play();

        if( mRibbonSparkEmitters != null )
        {
            foreach( ParticleEmitter emitter in mRibbonSparkEmitters )
            {
                emitter.worldVelocity = ribbonEmitterVelocityScale * mBody.velocity;
                emitter.Emit();
            }
        }

        if( accentMaterial )
        {
            // Only the target changes; Update eases the colour toward it.
            mAccentTarget = accentColor;
        }
    }

    void OnRibbonExit()
    {
        if( accentMaterial )
        {
            mAccentTarget = Color.black;
        }
    }

    void UpdateFromActuator()
    {
        // Lean and pose the rider depending on steering
        if( mActuator.output.isBoosting )
        {
            if( !mWasBoosting ) // just begun - blend into boost
            {
                mWasBoosting = true;

                // Blend raises boost to weight 0.75 over 0.5 s on top of the lean instead of
                // replacing it.
                mPose.Blend( mAnims.boost.name , 0.75f , 0.5f );
            }
        }
        else if ( mActuator.output.isGrounded ) // grounded - return to lean as before
        {
            if( mWantLandingAnim ) // just landed, play this short animation first
            {
                // Landing starts at once, and the CrossFade below, called every grounded frame,
                // fades it out as lean returns over one second.
                mPose.Play( mAnims.land.name );
                mWantLandingAnim = false;
            }

            mPose.CrossFade( mAnims.lean.name , 1.0f );
        }
        else 
        {
            if( !mWasFalling ) // just became airborn - blend into falling
            {
                mWasFalling = true;

                mPose.Blend( mAnims.fall.name , 0.75f , 0.5f );
            }

            mWantLandingAnim = true;
        }

        // The edge flags clear only after the branch above, so a new state is seen that same
        // frame.
        if( mActuator.output.isGrounded )
        {
            mWasFalling = false;
        }

        if( !mActuator.output.isBoosting )
        {
            mWasBoosting = false;
        }

        // Steering -1..1 maps to lean time 0..1: -1 gives 0, 0 gives 0.5, 1 gives 1; easing
        // smooths the change and the clamp bounds out-of-range input.
        mAnims.lean.normalizedTime = Ease.Towards( mAnims.lean.normalizedTime ,
                                                   Mathf.Clamp01( 0.5f * ( 1.0f + mActuator.input.steering ) ) ,
                                                   leanEasing );

    }

    void UpdateFromBlackGuard()
    {
        // The guard's DeltaAngle sets the lean: 0.002 gives 0.5 - 0.1 = 0.4, and the result is
        // clamped to the clip.
        mAnims.lean.normalizedTime = Ease.Towards( mAnims.lean.normalizedTime , Mathf.Clamp01( ( -50f * mBlackGuard.DeltaAngle ) + 0.5f) , leanEasing );
    }

    void DupMaterialSetColor( string name , Color c )
    {
        Transform t = mPoseJoint.Find( name );

        if( t ) // just make the material unique for now
        {
            SkinnedMeshRenderer  renderer = t.GetComponent<SkinnedMeshRenderer>();
            Material             material = renderer.sharedMaterial;
            
            // Instantiate copies the material, so the tint stays off the shared asset; the accent
            // channel starts black.
            material = Instantiate( material ) as Material;
            material.SetColor( "_GlowColor" , c );
            material.SetColor( "_AccentColor" , Color.black );

            renderer.sharedMaterial = material;
        }
    }
}
