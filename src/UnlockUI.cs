/*
 * Queues unlock popups so only one plays at a time. A popup that starts while the static curr is
 * set pauses its animation until curr clears. It then plays forward, holds for duration seconds of
 * real time (unaffected by timeScale), plays backwards and destroys itself. The popup survives
 * scene loads.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(AnimationFX))]
public class UnlockUI : MonoBehaviour {
	
	public float duration;
	
	public UnlockUI() {
		duration = 5;
		}
	
	
	static UnlockUI curr = null;
	
	public IEnumerator Start() {
		DontDestroyOnLoad(this);
		
		var start = 0.0f;
		
		var anim = (AnimationFX)GetComponent(typeof(AnimationFX));
		
		if (curr) {
			anim.Pause();
			while (curr)
				yield return null;
			anim.Unpause();
		}
		curr = this;
		
		while(!anim.AtEnd)
			yield return null;
		
		start = Time.realtimeSinceStartup;
		
		yield return null;
		
		while(Time.realtimeSinceStartup - start < duration) {
			yield return null;
		}
		
		anim.speed = anim.speed * -1;
		while(!anim.AtStart)
			yield return null;
		
		curr = null;
		
		Destroy(gameObject);
	}
	
}
