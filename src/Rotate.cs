/*
 * Spins the object about its local up axis at speedFactor degrees per second.
 */
using UnityEngine;

public class Rotate : MonoBehaviour {
	public float speedFactor;
	private Transform mRoot;

	public Rotate ()
	{
	}

	public void Start ()
	{
		mRoot = this.transform;
	}

	public void Update ()
	{
		mRoot.Rotate ( Vector3.up * ( Time.deltaTime * speedFactor ) );
	}
}
