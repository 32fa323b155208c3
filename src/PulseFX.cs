/// <summary>
/// Scales the object between minScale and maxScale times its starting scale on a sine wave; 6.28318
/// is 2π, so pulsesPerSecond full cycles run each second, and sin = -1 gives exactly minScale.
/// </summary>
[System.Serializable]
public class PulseFX
:
	UnityEngine.MonoBehaviour
{
	public float minScale = (float) 0.5;

	public float maxScale = (float) 1;

	public float pulsesPerSecond = (float) 1;

	private UnityEngine.Transform mRoot;

	private UnityEngine.Vector3 mBaseScale;

	public void Start(
		)
	{
		mRoot = transform;
		mBaseScale = mRoot.localScale;
	}

	public void Update(
		)
	{
		mRoot.localScale = ((minScale + (float) 0.5 * (UnityEngine.Mathf.Sin(UnityEngine.Time.time * pulsesPerSecond * 6.28318F) + (float) 1) * (maxScale - minScale)) * mBaseScale);
	}

	public void Main(
		)
	{
	}
}
