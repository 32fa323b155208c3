/// <summary>
/// Rotates the object about axis by speed degrees per second each frame. With randomSeed set, Awake
/// first turns it by a random whole angle from 0 to 359, so copies do not spin in step.
/// </summary>
[System.Serializable]
public class SpinFX
:
	UnityEngine.MonoBehaviour
{
	public bool randomSeed = true;

	public float speed = 0.0F;

	public UnityEngine.Vector3 axis = UnityEngine.Vector3.up;

	private UnityEngine.Transform mRoot;

	public void Awake(
		)
	{
		mRoot = transform;

		if (randomSeed)
		{
			mRoot.Rotate(axis * (float) UnityEngine.Random.Range(0, 360));
		}
	}

	public void Update(
		)
	{
		mRoot.Rotate(axis * UnityEngine.Time.deltaTime * speed);
	}
}
