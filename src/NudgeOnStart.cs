/*
 * Starts the LightCycle object moving forward at 10 units per second.
 */
using UnityEngine;

public class NudgeOnStart : MonoBehaviour {
	public NudgeOnStart ()
	{
	}

	public void Start ()
	{
		GameObject.Find ( "LightCycle" ).rigidbody.velocity = Vector3.forward * 10;
	}
}
