/*
 * Pause screen. Enabling it locks TimeMgr and sets timeScale to 0, and disabling it unlocks
 * TimeMgr. Unpause plays the animation backwards and sets isDone; ShouldResume and TransitionedOut
 * report that flag and whether the reverse play has reached the start.
 */
using UnityEngine;

[RequireComponent(typeof(AnimationFX))]
public class PauseUI : MonoBehaviour {
	bool isDone;
	float prevTimeScale;
	
	private AnimationFX anim;
	public ConfirmUI confirmGuiPrefab;
	
	public PauseUI() {
		isDone = false;
	}
	
	public bool TransitionedOut() {
		return anim.AtStart;
	}
	
	public bool ShouldResume() {
		return isDone;
	}
	
	public void OnEnable() {
		TimeMgr.Inst.Lock();
		Time.timeScale = 0;
	}
	
	public void OnDisable() {
		TimeMgr.Inst.Unlock();
	}

	public void Start () {
		anim = (AnimationFX)GetComponent(typeof(AnimationFX));
	}
	
	public void Unpause() {
		anim.speed = -1;
		isDone = true;
	}
	
	public void Update () {
		if (anim.HasClick) {
			switch (anim.Click.id) {
			case "Btn_Resume":
				// Resume is ignored while CyteraMgr.wantsPause is set.
				if (!CyteraMgr.Inst.wantsPause)
					Unpause();
				break;
			case "Btn_Restart":
				Game.Inst.RestartTrack();
				break;
			case "Btn_Options":
				break;
			case "Btn_MainMenu":
				((ConfirmUI)Instantiate(confirmGuiPrefab)).transform.parent = transform;
				break;
			default:
				break;
			}
		}
	}
}
