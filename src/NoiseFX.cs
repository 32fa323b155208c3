/// <summary>
/// After the camera renders, draws a yellow graph of noise.Perlin in orthographic 0–1 screen space
/// as 1000 segments from x 0 to 1. Each y is centred at 0.5 and scaled by outScale/2, and the input
/// is Time.time + inScale*x, so the curve scrolls over time.
/// </summary>
[System.Serializable]
public class NoiseFX
:
	UnityEngine.MonoBehaviour
{
	public Noise noise;

	public float inScale = 1.0F;

	public float outScale = 1.0F;

	public void OnPostRender(
		)
	{
		GLUtil.UseLineMaterial();
		UnityEngine.GL.LoadOrtho();
		UnityEngine.GL.Color(UnityEngine.Color.yellow);
		UnityEngine.GL.Begin(UnityEngine.GL.LINES);
		float incr = 1.0F / 1000.0F;
		int i = 0;
		while (i < 1000)
		{
			UnityEngine.GL.Vertex3((float) i * incr, 0.5F + 0.5F * outScale * noise.Perlin(UnityEngine.Time.time + inScale * (float) i * incr), 0.0F);
			i = checked(i + 1);
			UnityEngine.GL.Vertex3((float) i * incr, 0.5F + 0.5F * outScale * noise.Perlin(UnityEngine.Time.time + inScale * (float) i * incr), 0.0F);
		}

		UnityEngine.GL.End();
	}
}
