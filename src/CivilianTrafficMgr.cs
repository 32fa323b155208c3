/// <summary>
/// Holds the live civilian car count; the last enabled instance becomes the static inst, and
/// ReachedLimit is true once the count reaches the maximum, e.g. 3 with max 3.
/// </summary>
[System.Serializable]
public  class CivilianTrafficMgr :  UnityEngine.MonoBehaviour
{
	public int maxCivilianTraffic = 3;

	public int currentCivilianTraffic = 0;

	public static CivilianTrafficMgr inst;

	public void OnEnable(
		)
	{
		inst = this;
	}

	public bool ReachedLimit(
		)
	{
		return currentCivilianTraffic >= maxCivilianTraffic;
	}
}
