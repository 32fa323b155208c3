/*
 * Swings the object back and forth between left and right along a sine wave, blending position and
 * rotation.
 */
using UnityEngine;

public class PivotFX : MonoBehaviour
{
	public Transform left;
	public Transform right;

	public float speed = 1.0f;
	public bool randomSeed = true;

	Transform mRoot;
	float time;

	// Use this for initialization
	void Start()
	{
		mRoot = this.transform;
		if (randomSeed)
			time = Random.value;
	}

	// Update is called once per frame
	void Update()
	{
		time = (time + speed * Time.deltaTime) % 1.0f;
		// time 0.25 gives j 1, which is right; time 0.75 gives j 0, which is left.
		float j = 0.5f * (1.0f + Mathf.Sin(time * 2.0f*Mathf.PI));

		mRoot.position = Vector3.Lerp(left.position, right.position, j);
		mRoot.rotation = Quaternion.Lerp(left.rotation, right.rotation, j);
	}
}
