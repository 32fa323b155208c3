/*
 * Tracks per-run achievement conditions in a singleton that survives scene loads. Guards count
 * themselves in through SpawnedBlackGuard, and damage clears a no-damage flag. CheckAchievements
 * compares these against the TrackWorld counters, and for each condition met it queues an
 * UnlockMgr notification and sends a CyteraMgr achievement. Inst is set whenever the component is
 * enabled.
 */
using UnityEngine;

public class AchievementMgr : MonoBehaviour
{
    public int spawnedBlackGuards = 0;
    public int numberOfPowerUps = 0;
    public bool noDamageTaken = true;

    private static AchievementMgr cInst;
    public static AchievementMgr Inst { 
		get 
		{ 
			return cInst; 
		} 
	}    

    public void SpawnedBlackGuard()
    {
        spawnedBlackGuards++;
    }

    public void TakenDamage()
    {
        // Only the first hit changes state, and later calls return early.
        if (!noDamageTaken)
            return;

        noDamageTaken = false;
    }

    public void CheckAchievements()
    {
        // Uses >=, so a run where none were spawned and none collected also passes.
        if ( TrackWorld.Inst.collectiblesCollected >= TrackWorld.Inst.collectiblesSpawned )
        {
            UnlockMgr.Inst.QueueNotification( "Achievement", "AllCollectibles");
            CyteraMgr.Inst.SendAchievement("Gathered All Collectibles");
        }

        if ( TrackWorld.Inst.blackGuardsDerezzed >= spawnedBlackGuards )
        {
            UnlockMgr.Inst.QueueNotification( "Achievement", "AllGuards" );
            CyteraMgr.Inst.SendAchievement("Derezzed All Black Guards");
        }

        if ( noDamageTaken )
        {
            UnlockMgr.Inst.QueueNotification( "Achievement", "NoDamage");
            CyteraMgr.Inst.SendAchievement("No Damage Taken");
        }
    }

    // Use this for initialization
    void OnEnable() 
	{
		cInst = this;
    }   

    // Use this for initialization
    void Start () {
        DontDestroyOnLoad(this);
    }
}
