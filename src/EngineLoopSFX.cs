/*
 * Sets the engine loop's pitch every frame to the cycle's power plus a fixed offset, so power 0.5
 * with offset 1 gives pitch 1.5.
 */
using UnityEngine;

public class EngineLoopSFX : MonoBehaviour {
	public AudioSource engineSound;
	public float enginePitchOffset;
	private CycleActuator actuator;
	
	public EngineLoopSFX ()
	{
	}

	public void Start ()
	{
	actuator = ( CycleActuator )GetComponent ( typeof ( CycleActuator ) );
	}

	public void Update ()
	{
	engineSound.pitch = actuator.output.power + enginePitchOffset;
	}
}
