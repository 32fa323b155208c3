/// <summary>
/// Keeps the floor mesh under the camera's view by moving it in each LateUpdate. The target point
/// lies ahead of the camera along its view direction in X and Z, at ratio times the far clip
/// distance, and it is snapped down to a multiple of dx so the mesh moves only in whole tile steps.
/// </summary>
[System.Serializable]
public class TrackFloorFX
:
	UnityEngine.MonoBehaviour
{
	public int tiling = 200;

	public float ratio = 0.5F;

	private UnityEngine.Transform rt;

	private float dx;

	private UnityEngine.Camera cam;

	private UnityEngine.Transform camroot;

	public void Start(
		)
	{
		rt = transform;
		cam = UnityEngine.Camera.main;
		camroot = cam.transform;

		UnityEngine.MeshFilter mf = (UnityEngine.MeshFilter) GetComponent(typeof(UnityEngine.MeshFilter));
		// dx is one tile's width; for example, a mesh 1000 wide with tiling 200 gives dx 5, so a
		// target x of 12.3 snaps to 10.
		dx = mf.sharedMesh.bounds.size.x / (float) tiling;
	}

	public void LateUpdate(
		)
	{
		UnityEngine.Vector3 pos = camroot.position;
		UnityEngine.Vector3 vDir = camroot.forward;

		float x = UnityEngine.Mathf.Floor((pos.x + ratio * vDir.x * cam.farClipPlane) / dx) * dx;
		UnityEngine.Vector3 rtp = rt.position;
		rtp.x = x;
		rt.position = rtp;

		float z = UnityEngine.Mathf.Floor((pos.z + ratio * vDir.z * cam.farClipPlane) / dx) * dx;
		rtp = rt.position;
		rtp.z = z;
		rt.position = rtp;
	}
}
