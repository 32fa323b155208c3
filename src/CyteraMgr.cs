/*
 * Connects to a MinigameAPIWrapper found in the scene and reports the game's lifecycle to its
 * metagame service. Outside the editor, Start launches Load, which registers destroy, pause and
 * volume handlers, waits for init with a timeout, then fetches saved data into Game.Inst before
 * marking the manager Idle. Status then gates every call: StartGame moves Idle to InGame, WinGame
 * and LoseGame return InGame to Idle, and events are sent only while InGame. In the editor status
 * stays Uninitialized, so API is null and each reporting call does nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CyteraMgr : MonoBehaviour
{
    //=====================================================
    static CyteraMgr            cInst;

    public static CyteraMgr     Inst
    {
        get
        {
            return cInst;
        }
    }

    //=====================================================

    public class ResultIndicator
    {
        public bool     complete;
        public string   message;

        public ResultIndicator()
        {
            Reset();
        }

        /// <summary>
        /// Any message other than the exact text No error counts as failure, including the empty
        /// message left by Reset.
        /// </summary>
        public bool Success
        {
            get
            {
                return message == "No error";
            }
        }

        public void Reset()
        {
            complete    = false;
            message     = "";
        }

        public void Callback(string err)
        {
            complete   = true;
            message    = err;

            if( !Success )
            {
                Debug.LogWarning ("CyteraAPI:Error(" + err + ")");
            }
        }
    }

    //=====================================================
    public float                        initializationTimeoutSeconds    = 5.0f;

    public enum Status
    {
        Uninitialized  = 0,
        Pending        = 1,
        Failed         = 2,
        Idle           = 3,
        InGame         = 4,           
    }

    public Status                       status = Status.Uninitialized;
    public bool                         Pending { get{ return status == Status.Pending; } }
    MinigameAPIWrapper                  mCyteraAPI;
    /// <summary>
    /// Null unless initialization reached Idle or InGame, so callers must test it before use.
    /// </summary>
    public MinigameAPIWrapper           API { get{ return HaveAPI ? mCyteraAPI : null; } }

    public bool                         HaveAPI { get{ return status == Status.Idle || status == Status.InGame; } }

    public bool                         wantsPause = false;

    //=====================================================

    public void StartGame()
    {
        if( status == Status.Idle )
        {
            mCyteraAPI.metagameService.startGame ( Game.Inst.CurrTrack.levelId , 0 );
            mCyteraAPI.metagameService.startLevel( Game.Inst.CurrTrack.levelId , 0 );

            status = Status.InGame;
        }
    }

    public void WinGame(int score)
    {
        if( status == Status.InGame )
        {
            mCyteraAPI.metagameService.endLevel ( Game.Inst.CurrTrack.levelId , score );
            // A win sends endLevel and then endGame; LoseGame below sends endGame only, with no
            // endLevel.
            mCyteraAPI.metagameService.endGame  ( Game.Inst.CurrTrack.levelId , score );

            status = Status.Idle;
        }
    }

    public void LoseGame(int score)
    {
        if( status == Status.InGame )
        {
            mCyteraAPI.metagameService.endGame ( Game.Inst.CurrTrack.levelId , score );

            status = Status.Idle;
        }
    }

    public void SendAchievement( string eventName )
    {
        if( status == Status.InGame )
        {
            mCyteraAPI.metagameService.submitGameEvent(eventName);
        }
    }

    void OnEnable()
    {
        cInst = this;
    }

    void Start()
    {
        mCyteraAPI = FindObjectOfType( typeof(MinigameAPIWrapper) ) as MinigameAPIWrapper;

        // Keeps the wrapper alive across scene loads; this manager's own object is not marked
        // here.
        DontDestroyOnLoad( mCyteraAPI.gameObject );

        if( !Application.isEditor )
        {
            status = Status.Pending;
            StartCoroutine( Load() );
        }
    }
    
    void OnDestroy()
    {
        Debug.Log ("CyteraAPI:Destroy:");
        // Also registered in Load as the API's destroy callback, so a destroy from the host drops
        // status to Uninitialized and makes API return null.
        status = Status.Uninitialized;
    }

    void OnPause(bool isPaused)
    {
        wantsPause = isPaused;
        Debug.Log ("CyteraAPI:Pause: " + isPaused);
    }

    void OnVolume(float volume)
    {
        AudioListener.volume = volume;

        // The log shows the volume as a whole percentage, for example 0.756 logs 75.
        Debug.Log ("CyteraAPI:Volume: " + Mathf.FloorToInt(100*volume) );
    }

    IEnumerator Load()
    {
        ResultIndicator res = new ResultIndicator();

        {
            ArrayList callbacks = new ArrayList();

            callbacks.Add( new MinigameAPIClasses.destroyDelegate   ( OnDestroy ) );
            callbacks.Add( new MinigameAPIClasses.pauseDelegate     ( OnPause ) );
            callbacks.Add( new MinigameAPIClasses.volumeDelegate    ( OnVolume ) );

            mCyteraAPI.init( callbacks , new MinigameAPIClasses.apiInitDelegate ( res.Callback ) );
        }

        {
            // wait for complete or timeout

            float time = 0.0f;

            // Time accumulates after each yielded frame, so with the default of 5 the loop waits
            // until just over 5 seconds have passed; the complete check after the loop tells a
            // timeout from a reply.
            while ( !res.complete && time <= initializationTimeoutSeconds )
            {
                yield return null;
                time += Time.deltaTime;
            }

            if ( !res.complete )
            {
                Debug.LogWarning ("CyteraAPI:Timeout");

                status = Status.Failed;
                yield break;
            }
        }

        if( !res.Success )
        {
            status = Status.Failed;
            yield break;
        }

        // Clearing complete keeps the data wait below from ending at once on the init reply.
        res.Reset();

        // fetch saved data

        mCyteraAPI.dataStorageService.retrieveData( delegate(string data, string err) 
        {
            res.Callback(err);

            // Saved data is applied only on success; on an error Game.Inst is left untouched and
            // status still becomes Idle.
            if( res.Success )
            {
                Game.Inst.FromJson( data );
            }
        } );

        while( !res.complete )
        {
            yield return null;
        }

        status = Status.Idle;
    }
}
