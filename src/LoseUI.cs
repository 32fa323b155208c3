/*
 * Fills the lose screen with the formatted final score and shows the out-of-energy text instead of
 * the derezzed text. A play-again click restarts the track, and a main-menu click returns to the
 * track menu with the score.
 */
using UnityEngine;

[RequireComponent(typeof(AnimationFX))]
public class LoseUI : MonoBehaviour {
	private AnimationFX anim;

	public void Start () {
		anim = (AnimationFX)GetComponent(typeof(AnimationFX));

		anim["Txt_FinalScoreNum"].ShowText(HudUI.MakeIntoScore(TrackWorld.Inst.Score));

		anim["Txt_Derezzed"].enabled = false;
		anim["Txt_OutOfEnergy"].enabled = true;
	}
	
	public void Update () {
		if (anim.HasClick) {
			switch (anim.Click.id) {
			case "Btn_PlayAgain":
				Game.Inst.RestartTrack();
				break;
			case "Btn_MainMenu":
				Game.Inst.ReturnToTrackMenu(false, TrackWorld.Inst.Score);
				break;
			default:
				break;
			}
		}
	}
}
