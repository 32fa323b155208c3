/// <summary>
/// Counts itself toward the track's spawned collectibles on Start when a track world exists. On
/// player contact it plays the shared sound and adds survival or simulation points depending on the
/// game mode, then sends OnCollectable to the player's status object. In survival mode it reports
/// to the parent CollectableControl and deactivates; otherwise it destroys itself.
/// </summary>
[System.Serializable]
public  class Collectable :  UnityEngine.MonoBehaviour
{
	public int pointsSimulation = 0;

	public int pointsSurvival = 0;

	private CollectableSFX collectableSFX;

	public void Start(
		)
	{
		if (TrackWorld.Inst)
		{
			collectableSFX = (CollectableSFX) TrackWorld.Inst.GetComponent( typeof( CollectableSFX));
			AddToSpawnedCount();
		}
	}

	public void AddToSpawnedCount(
		)
	{
		TrackWorld.Inst.collectiblesSpawned = checked((TrackWorld.Inst.collectiblesSpawned + 1));
	}

	public void OnPlayerCollision(
			CycleStatus status )
	{
		collectableSFX.PlayCollectableSound();
		if (Game.Inst.SurvivalMode)
		{
			status.AddToScore((float) pointsSurvival);
		}
		else
		{
			status.AddToScore((float) pointsSimulation);
		}

		status.SendMessage("OnCollectable");

		if (Game.Inst.SurvivalMode)
		{
			CollectableControl colCtrl = (CollectableControl) transform.parent.gameObject.GetComponent( "CollectableControl");
			colCtrl.Collected();
			// Survival collectables are only deactivated, so the object and its parent's
			// CollectableControl remain in the scene.
			gameObject.SetActiveRecursively(false);
		}
		else
		{
			UnityEngine.Object.Destroy(gameObject);
		}
	}
}
