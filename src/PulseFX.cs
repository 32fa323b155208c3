/// <summary>
/// Scales the object between minScale and maxScale times its starting scale on a sine wave; 6.28318
/// is 2π, so pulsesPerSecond full cycles run each second, and sin = -1 gives exactly minScale.
/// </summary>
[System.Serializable]
public class PulseFX
:
	UnityEngine.MonoBehaviour
{
	public float minScale = 0.5F;

	public float maxScale = 1.0F;

	public float pulsesPerSecond = 1.0F;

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
		mRoot.localScale = ((minScale + 0.5F * (UnityEngine.Mathf.Sin(UnityEngine.Time.time * pulsesPerSecond * 6.28318F) + 1.0F) * (maxScale - minScale)) * mBaseScale);
	}
}
