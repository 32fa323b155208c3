using UnityEngine;

public class PositionLerp : MonoBehaviour {
	private Vector3 initialPos;
	private Vector3 finalPos;
	public float radiansPerSecond;
	public Vector3 changeInPosition;

	public PositionLerp ()
	{
		radiansPerSecond = 1;
	}

	public void Start () {
		initialPos = transform.position;
		finalPos = initialPos + changeInPosition;
	}

	public void Update () {
		transform.position = Vector3.Lerp ( initialPos, finalPos, 0.5f + (0.5f*Mathf.Sin ( radiansPerSecond*Time.time )) ); //Sin goes between -1 and 1, and we need between 0 and 1, hence the equation.
	}
}
