/*
 * Drives a yes/no confirmation dialog: Yes returns to the track menu with the success flag and
 * current score, and No plays the dialog backwards.
 */
using UnityEngine;

[RequireComponent(typeof(AnimationFX))]
public class ConfirmUI : MonoBehaviour {
	private AnimationFX anim;
	public bool success;
	
	public ConfirmUI ()
	{
	}

	public void Start () {
		anim = (AnimationFX) GetComponent ( typeof ( AnimationFX ) );
	}

	public void Update () {
		if ( anim.time > 0.9f )
			anim.time = 0.9f;
		if ( anim.HasClick ) {
			string clicked = anim.Click.id;
			if ( clicked == "Btn_Yes" ) {
				Game.Inst.ReturnToTrackMenu ( success, TrackWorld.Inst.Score );
			} else if ( clicked == "Btn_No" ) {
				anim.speed = -1;
			}
		}
		// The dialog is destroyed once the reversed animation is back at its start.
		if ( anim.time == 0 && anim.speed == -1 ) {
			Destroy( gameObject );
		}
	}
}
