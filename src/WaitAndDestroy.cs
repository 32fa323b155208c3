/*
 * Destroys its object once the given seconds have passed since Start, counted in scaled game time
 * or, with useRealTime, in real time that ignores time scale.
 */
using UnityEngine;

public class WaitAndDestroy : MonoBehaviour {
	public bool useRealTime;
	public float seconds;
	private float startTime;

	public WaitAndDestroy ()
	{
		useRealTime = false;
		seconds = 1;
	}

	public void Start ()
	{
		startTime = ( !useRealTime ) ? Time.time : Time.realtimeSinceStartup;
	}

	public void Update () {
		if ( ( useRealTime && Time.realtimeSinceStartup > startTime + seconds ) || ( !useRealTime && Time.time > startTime + seconds ) )
			Destroy ( gameObject );
	}
}
