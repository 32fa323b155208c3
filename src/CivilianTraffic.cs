/// <summary>
/// Drives a civilian car along the flow field sampled by TrackSensor. Each physics step faces the
/// car along the sample (reversed when reverse is set) and applies acceleration that steers its
/// horizontal velocity toward topSpeed, plus extra downward pull. The car removes itself on leaving
/// the player's neighbourhood trigger, lowering the manager's count, and drains player energy on
/// contact.
/// </summary>
[System.Serializable]
[UnityEngine.RequireComponent(typeof(TrackSensor))]
[UnityEngine.RequireComponent(typeof(UnityEngine.Rigidbody))]
public  class CivilianTraffic :  UnityEngine.MonoBehaviour
{
	public float topSpeed = 50.0F;

	public bool reverse = false;

	public float energyDrainOnCollision = 0.15F;

	private TrackSensor sensor;

	private UnityEngine.Rigidbody body;

	public void Start(
		)
	{
		sensor = (TrackSensor) GetComponent(typeof(TrackSensor));
		body = this.rigidbody;
		// Lowers the centre of mass by one unit, making the body less prone to roll.
		body.centerOfMass = body.centerOfMass + new UnityEngine.Vector3(0.0F, -1.0F, 0.0F);
	}

	public void FixedUpdate(
		)
	{
		UnityEngine.Vector3 lookdirection = default(UnityEngine.Vector3);
		if (sensor.SampleFlowField(ref lookdirection))
		{
			if (reverse)
			{
				lookdirection *= -1.0F;
			}

			body.MoveRotation(UnityEngine.Quaternion.LookRotation(lookdirection));

			// y is zeroed before normalizing, so the speed target stays horizontal even when the
			// rotation follows a sloped sample.
			lookdirection.y = 0.0F;
			lookdirection.Normalize();
			// ForceMode.Acceleration ignores mass, so the mass factor scales the correction; with
			// mass 1 and forward speed 40, the push is 10 toward 50.
			UnityEngine.Vector3 dV = body.mass * (topSpeed * lookdirection - body.velocity);
			dV.y = 0.0F;
			body.AddForce(dV, UnityEngine.ForceMode.Acceleration);
			body.AddForce(new UnityEngine.Vector3(0.0F, -30.0F, 0.0F), UnityEngine.ForceMode.Acceleration);
		}
	}

	public void OnTriggerExit(
			UnityEngine.Collider c )
	{
		if ((c.name == "PlayerNeighborhood"))
		{
			UnityEngine.Object.Destroy(gameObject);
			// Keeps CivilianTrafficMgr's count matched to the cars still alive.
			CivilianTrafficMgr.inst.currentCivilianTraffic = checked((CivilianTrafficMgr.inst.currentCivilianTraffic - 1));
		}
	}

	public void OnPlayerCollision(
			CycleStatus status )
	{
		status.DrainEnergy(energyDrainOnCollision);
	}
}
