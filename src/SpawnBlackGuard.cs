/*
 * Spawns BlackGuard prefabs when the player's neighborhood collider enters or leaves this trigger.
 * Each side is gated by its own probability and by the guard count staying under
 * DetermineCountLimit. In survival mode, distance both lengthens each new guard's ribbon and
 * raises the count limit, and both are capped.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class SpawnBlackGuard : MonoBehaviour {
	public BlackGuard prefab;
	public Transform optionalAlternateSpawnPosition;
	public float onEnterProbability;
	public float onExitProbability;
	public int countLimit;
	public AudioSource spawnSound;
	public int maxRibbonLength;
	public int kmPerLengthIncrease;
	public int kmPerCountIncrease;
	
	public SpawnBlackGuard()
	{
		onEnterProbability = 0;
		onExitProbability = 1;
		countLimit = 3;
	}
	
	public void Awake()
	{
		// Keeps the base limit no higher than the manager's maximum.
		countLimit = Mathf.Min(countLimit, BlackGuardMgr.MaxCount);
		if(optionalAlternateSpawnPosition == null)
			optionalAlternateSpawnPosition = transform;
	}

	public void OnTriggerEnter(Collider c)
	{
		// A probability passes when it is at least Random.value, so the exit default of 1 always
		// passes.
		if((( ( onEnterProbability >= Random.value) && (BlackGuardMgr.Inst.guards.Count < this.DetermineCountLimit())) && (c.name == "PlayerNeighborhood")))
		{
			this.Spawn(c);
		}
	}

	public void OnTriggerExit(Collider c)
	{
		if((( ( onExitProbability >= Random.value) && (BlackGuardMgr.Inst.guards.Count < this.DetermineCountLimit())) && (c.name == "PlayerNeighborhood")))
		{
			this.Spawn(c);
		}
	}

	public void Spawn(Collider c)
	{
		BlackGuard newGuard = null;
		Ribbon ribbonComponent = null;
		newGuard = ((BlackGuard) Instantiate(prefab, optionalAlternateSpawnPosition.position, optionalAlternateSpawnPosition.rotation) );
		if(Game.Inst.SurvivalMode)
		{
			ribbonComponent = ((Ribbon) newGuard.GetComponent("Ribbon"));
			float distance = TrackWorld.Inst.playerDistance/1000;
			// A distance of 7500 with kmPerLengthIncrease 2 gives 7.5 / 2, truncated to 3 extra
			// resolution steps; the checked casts and sums throw on int overflow.
			int lengthIncrease = checked((int) (distance / kmPerLengthIncrease));
			print(distance);
			if (checked(ribbonComponent.meshResolution + lengthIncrease) > maxRibbonLength) { ribbonComponent.meshResolution = maxRibbonLength; } else { ribbonComponent.meshResolution = checked(ribbonComponent.meshResolution + lengthIncrease); }
		}
		spawnSound.Play();
	}

	public int DetermineCountLimit()
	{
		if(Game.Inst.SurvivalMode)
		{
			// With countLimit 3, a distance of 12000 and kmPerCountIncrease 5, the limit becomes 3
			// + 2 = 5 unless MaxCount is lower.
			int countIncrease = checked((int) (TrackWorld.Inst.playerDistance/1000/kmPerCountIncrease));
			if (checked(countLimit + countIncrease) > BlackGuardMgr.MaxCount) { return BlackGuardMgr.MaxCount; } else { return checked(countLimit + countIncrease); }
		} else { return countLimit; }
	}
}
