/*
 * Keeps the player cycle's energy and feeds the shared race state on TrackWorld.Inst: play time,
 * score, collectibles and guard kills. OnRibbonReady fills the cached references that LateUpdate
 * and FixedUpdate read, so it has to run before them. Each fixed step drains energy for dropping
 * below the track or for touching a ribbon, and reaching zero sends OnDeres, destroys the cycle
 * and loses the race. Other scripts reach the live instance through Inst, and colliders tagged
 * PlayerTrigger are told of contact through OnPlayerCollision.
 */
using UnityEngine;

[RequireComponent(typeof(CycleActuator))]
public class CycleStatus : MonoBehaviour
{
    //=====================================================================================
    static CycleStatus cInst;

    RibbonSensor        mRibbonSensor;
    CycleInput          mController;
    CycleActuator       mActuator;
    Vehicle             mCycle;
    Transform           mRoot;
    Transform           mNeighborhood;

    public static CycleStatus Inst        { get { return cInst; } }
    public CycleActuator Actuator   { get { return mActuator; } }
    /// <summary>
    /// False when there is no TrackWorld or when it is in any other state; this gates guard kill
    /// counting and scoring.
    /// </summary>
    public bool IsRacing            { get { return TrackWorld.Inst && TrackWorld.Inst.state == TrackWorld.State.Racing; } }

    //=====================================================================================
    public const int    MaxScore            = 9999999;
    public const int    MaxCollectibles     = 9999;

    public int          blackGuardPointsSimulation  = 0;
    public int          blackGuardPointsSurvival    = 0;

    public float        energy                      = 1.0f;
    public float        minRibbonDamagePerSecond    = 0.75f;
    public float        maxRibbonDamagePerSecond    = 1.50f;

    //=====================================================================================
    void OnEnable()
    {
        cInst = this;
    }

    void OnDisable()
    {
        cInst = null;
    }

    //=====================================================================================
    void OnRibbonReady()
    {
        mRoot = transform;

        mController = GetComponent<CycleInput>();
        mActuator   = GetComponent<CycleActuator>();
        mCycle      = GetComponent<Vehicle>();

        mNeighborhood = mRoot.Find("PlayerNeighborhood");
        // Detached so it follows only the cycle's position, which LateUpdate copies each frame,
        // and not its rotation; the kinematic Rigidbody keeps physics from moving it.
        mNeighborhood.parent = null;
        mNeighborhood.gameObject.AddComponent<Rigidbody>().isKinematic = true;

        mRibbonSensor = GetComponent<RibbonSensor>();

        // Make sure cycle doesn't crash into its own ribbons
        mCycle.IgnoreRibbon( GetComponent<Ribbon>() );
    }

    //=====================================================================================
    void LateUpdate()
    {
        if ( mRoot )
        {
            mNeighborhood.position = mRoot.position;
        }
    }
    
    //=====================================================================================
    void FixedUpdate()
    {
        if( TrackWorld.Inst )
        {
            // Play time and the fall check count only while player input is enabled.
            if( mController.enabled )
            {
                TrackWorld.Inst.playerTime += Time.fixedDeltaTime;

                // Below -10 the cycle has fallen; draining 1 empties any energy up to 1, so this
                // kills, and the return skips the ribbon check.
                if( mRoot.position.y < -10 )
                {
                    DrainEnergy( 1 );
                    return;
                }
            }

            if( mRibbonSensor.IsColliding )
            {
                // w is 0 when the cycle runs parallel to the ribbon and 1 when it crosses square;
                // at 60 degrees |dot| is 0.5, so w is 0.5 and the default rates lerp to 1.125 per
                // second.
                float w         = 1 - Mathf.Abs(Vector3.Dot(mRoot.forward, mRibbonSensor.RibbonTransform.forward));
                float damage    = Mathf.Lerp ( minRibbonDamagePerSecond , maxRibbonDamagePerSecond , w );

                // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the per-second
                // rate is scaled to one step.
                DrainEnergy( damage * Time.deltaTime );
            }
        }
    }

    //=====================================================================================
    void OnTriggerEnter(Collider c)
    {
        if( c.CompareTag("PlayerTrigger") )
        {
            c.SendMessage( "OnPlayerCollision" , this , SendMessageOptions.DontRequireReceiver );
        }
    }

    //=====================================================================================
    void OnCollisionEnter(Collision c)
    {
        if( c.collider.CompareTag("PlayerTrigger") )
        {
            c.collider.SendMessage( "OnPlayerCollision" , this , SendMessageOptions.DontRequireReceiver );
        }
    }

    //=====================================================================================
    public void OnBlackGuardKill( BlackGuard guard )
    {
        if( IsRacing )
        {
            TrackWorld.Inst.blackGuardsDerezzed++;

            if( Game.Inst.SurvivalMode )
            {
                AddToScore( blackGuardPointsSurvival );
            }
            else
            {
                AddToScore( blackGuardPointsSimulation );
            }
        }
    }

    //=====================================================================================
    public void AddToScore( float points )
    {
        if( TrackWorld.Inst && TrackWorld.Inst.state == TrackWorld.State.Racing )
        {
            // Clamped to 0..MaxScore, so negative points cannot push the score below zero.
            TrackWorld.Inst.playerScore = Mathf.Clamp( TrackWorld.Inst.playerScore + points , 0 , MaxScore );
            SendMessage( "OnPoints" , points , SendMessageOptions.DontRequireReceiver );
        }
    }
    
    //=====================================================================================
    public void DrainEnergy( float e )
    {
        // Reported on every drain, including the one that kills.
        AchievementMgr.Inst.TakenDamage();

        // Clamp01 keeps energy in 0..1, and any drain that reaches or passes zero lands on exactly
        // 0, so the equality test below catches it.
        energy = Mathf.Clamp01( energy - e );

        if( energy == 0 )
        {
            SendMessage( "OnDeres" , SendMessageOptions.DontRequireReceiver );
            // Destroy takes effect at the end of the frame, so LoseRace below still runs in this
            // call.
            Destroy( gameObject );
            
            TrackWorld.Inst.LoseRace();
        }
        else
        {
            SendMessage( "OnDamage" , SendMessageOptions.DontRequireReceiver );
        }
    }

    //=====================================================================================
    public void RechargeEnergy( float e )
    {
        energy = Mathf.Clamp01( energy + e );
    }

    //=====================================================================================
    public void OnCollectable()
    {
        // Counting stops at MaxCollectibles, and without a TrackWorld the pickup is not counted.
        if( TrackWorld.Inst && TrackWorld.Inst.collectiblesCollected < MaxCollectibles )
        {
            TrackWorld.Inst.collectiblesCollected++;
        }
    }
}
