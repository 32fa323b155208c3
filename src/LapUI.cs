/*
 * Shows a lap banner reading currentLap + 1 (lap index 0 shows "1"), freezes the animation once it
 * reaches its end, plays it backwards after secondsOnScreen seconds, and destroys the object when
 * the reverse play returns to time 0.
 */
using UnityEngine;

[RequireComponent(typeof(AnimationFX))]
public class LapUI : MonoBehaviour {
	public AnimationFX anim;
	public float secondsOnScreen = 2.5f;
	float targetTime = 0;
	float startTime;
	AnimationData.Layer header;
	AnimationData.Layer lapNumber;
	
	float timeNow;
		
	public void Start () {
		anim = (AnimationFX)GetComponent(typeof(AnimationFX));
		header = anim["Txt_Countdown"];
		header.ShowLocalizedText("Lap");
		lapNumber = anim["3"];
		lapNumber.ShowText((TrackWorld.Inst.currentLap + 1).ToString());
	}
	
	public void Update () {
		if (anim.time >= 1) {
			anim.speed = 0;
		}
		
		timeNow += Time.deltaTime;
		
		if (timeNow > secondsOnScreen) {
			anim.speed = -1;
		}
		
		if (anim.time == 0 && anim.speed == -1) {
			Destroy(gameObject);
		}
	}
}
