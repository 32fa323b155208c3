/*
 * Spawns a civilian vehicle at this trigger's position and rotation when the player's neighborhood
 * enters, the manager is under its limit, and Random.value falls below spawnProbability. The new
 * car gets vehicleSpeed, is reversed for opposite traffic, and the manager's count goes up by one.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class SpawnCivilianTraffic : MonoBehaviour {
	public CivilianTraffic vehicleToSpawn;
	public float vehicleSpeed;
	public float spawnProbability;
	public bool oppositeTraffic;

	public SpawnCivilianTraffic()
	{
		vehicleSpeed = 10f;
		spawnProbability = 1;
	}
	public void OnTriggerEnter ( Collider c )
	{
		if ( c.name == "PlayerNeighborhood" && !CivilianTrafficMgr.inst.ReachedLimit() && Random.value < spawnProbability ) {
			CivilianTraffic carToSpawn = ( CivilianTraffic ) Instantiate ( vehicleToSpawn, transform.position, transform.rotation );
			carToSpawn.topSpeed = vehicleSpeed;
			if(oppositeTraffic)
				carToSpawn.reverse = true;
			CivilianTrafficMgr.inst.currentCivilianTraffic++;
		}
	}
}
