/*
 * Lets the player pick a glow color with buttons and slides a highlight layer toward the chosen
 * button. The target time comes from frameSteps, indexed by color number 0 to 2 and starting at
 * the stored selection. Update eases the layer toward that time at highlightSpeed and hides it
 * until the main animation reaches frameStart.
 */
using UnityEngine;

[RequireComponent(typeof(AnimationFX))]
public class GenderUI : MonoBehaviour {
	public float highlightSpeed;
	private AnimationFX anim;
	public float targetTime;
	private AnimationData.Layer highlightLayer;
	public float[] frameSteps;
	public float frameStart;
	
	public GenderUI ()
	{
		highlightSpeed = 1;
		targetTime = 0;
	}

	public void Start () {
		anim = (AnimationFX) GetComponent ( typeof ( AnimationFX ) );
		highlightLayer = anim.data.FindLayer( "Btn_ColorSelected" );
		targetTime = frameSteps[CustomizationMgr.Inst.SelectedColor];
	}

	public void Update () {
		highlightLayer.enabled = (anim.time >= frameStart);
		if ( anim.HasClick && anim.Click.id.StartsWith ( "Btn_Color" ) )
			ColorSelection();
		highlightLayer.StepTimeTowards( targetTime, highlightSpeed );
	}
	
	public void SetTargetTime(int frameStep) {
		targetTime = frameSteps[frameStep];
	}
	
	private void ColorSelection() {
		// Drops the nine-character Btn_Color prefix, so Btn_ColorBlue yields Blue; any other name
		// changes nothing.
		string btnName = anim.Click.id.Substring(9); // Btn_Color123 -> 123
		if(btnName == "Blue") {
			targetTime = frameSteps[0];
			CustomizationMgr.Inst.SetGlowColor(0);
		} else if (btnName == "Orange") {
			targetTime = frameSteps[1];
			CustomizationMgr.Inst.SetGlowColor(1);
		} else if (btnName == "Green") {
			targetTime = frameSteps[2];
			CustomizationMgr.Inst.SetGlowColor(2);
		}
	}
}
