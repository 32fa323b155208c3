/// <summary>
/// Destroys its own GameObject on Awake unless the customization render mode equals restrictTo,
/// which defaults to stereo 3D.
/// </summary>
[System.Serializable]
public class RenderModeFX
:
	UnityEngine.MonoBehaviour
{
	public CustomizationMgr.RenderMode restrictTo = CustomizationMgr.RenderMode.Stereo3D;

	public void Awake(
		)
	{
		if (! (CustomizationMgr.Inst.renderMode == restrictTo))
		{
			UnityEngine.Object.Destroy(gameObject);
		}
	}
}
