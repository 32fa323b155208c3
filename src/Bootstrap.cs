/*
 * Waits one frame, forces the track mod to 0 outside the editor and starts loading the common
 * asset bundle. It then opens the main-menu scene, or, in the editor with startInMainMenu off,
 * loads initialTrack directly.
 */
using System.Collections;

[System.Serializable]
public  class Bootstrap :  UnityEngine.MonoBehaviour
{
	public bool startInMainMenu = true;

	public string initialTrack = "UrbanEasy";

	public int initialTrackMod = 0;

	public System.Collections.IEnumerator Start(
		)
	{
		yield return null;

		TrackWorld.initialTrackMod = ! UnityEngine.Application.isEditor ? 0 : initialTrackMod;

		ResourceMgr.Inst.Load("common.assetBundle");

		if (UnityEngine.Application.isEditor && ! startInMainMenu)
		{
			Game.Inst.LoadTrack(initialTrack);
		}
		else
		{
			UnityEngine.Application.LoadLevel("LightCycleMainMenu");
		}
	}
}
