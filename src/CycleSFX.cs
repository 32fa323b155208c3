/*
 * Picks one of four engine sounds each frame from the cycle's speed and power, comparing with last
 * frame's speed to tell speeding up from slowing down. StopSounds silences all four before another
 * starts, so only one plays, and a sound that is already playing is left alone.
 */
using UnityEngine;

public class CycleSFX : MonoBehaviour {
	public AudioSource accelerateSound;
	private float accelerateSoundLength;
	public AudioSource decelerateSound;
	private float decelerateSoundLength;
	public AudioSource idleSound;
	public AudioSource topSpeedSound;
	private CycleActuator actuator;

	private float lastSpeed;
	private float currentSpeed;

	private float lastPower;
	private float currentPower;

	private float maxIdleSpeed;
	private float topSpeedSoundMin;
	private float maxIdlePower;
	
	public CycleSFX ()
	{
		accelerateSoundLength = 6.9f;
		decelerateSoundLength = 3;
		maxIdleSpeed = 5;
		topSpeedSoundMin = 80;
		maxIdlePower = 1;
	}

	public void Start ()
	{
		actuator = ( CycleActuator ) GetComponent ( typeof ( CycleActuator ) );
		lastSpeed = 0;
		currentSpeed = 0;
		lastPower = 0;
		currentPower = 0;
	}

	public void Update ()
	{
		currentSpeed = actuator.output.speed;
		currentPower = actuator.output.power;
		// This check comes first, so a nearly stopped, unpowered cycle idles even while its speed
		// changes.
		if ( currentSpeed < maxIdleSpeed && currentPower <= maxIdlePower ) {
			if ( !idleSound.isPlaying ) {
				StopSounds ();
				idleSound.Play ();
			}
		} else if ( currentSpeed < lastSpeed ) {
			if ( !decelerateSound.isPlaying ) {
				StopSounds ();
				decelerateSound.Play ();
				// Starts the falling clip further in at lower speeds: at half topSpeed it begins
				// at 3 - 3*0.5 = 1.5 seconds.
				decelerateSound.time = decelerateSoundLength - (( decelerateSoundLength ) * (currentSpeed/actuator.engine.topSpeed));
			}
		} else if ( currentSpeed > lastSpeed && currentPower > 0 && lastSpeed < topSpeedSoundMin ) {
			if ( !accelerateSound.isPlaying ) {
				StopSounds ();
				accelerateSound.Play ();
				// Starts the rising clip at the point matching the speed: at half topSpeed it
				// begins 6.9*0.5 = 3.45 seconds in.
				accelerateSound.time = ( accelerateSoundLength )*(currentSpeed/actuator.engine.topSpeed);
			}
		} else if ( currentSpeed > actuator.engine.topSpeed - 5 ) {
			if ( !topSpeedSound.isPlaying ) {
				StopSounds ();
				topSpeedSound.Play ();
			}
		}
		lastPower = currentPower;
		lastSpeed = currentSpeed;
	}
	
	public void StopSounds () {
		accelerateSound.Stop ();
		decelerateSound.Stop ();
		idleSound.Stop ();
		topSpeedSound.Stop ();
	}
}
