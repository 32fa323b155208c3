using UnityEngine;

/// Loading screen: plays the animation up to transitionRatio, then shows the
/// loading progress on the rest of it

[RequireComponent(typeof(AnimationFX))]
public class LoadingUI : MonoBehaviour
{
	public int NUMTIPS;

	AnimationFX mAnim;
	float       mCurrent;
	float       mTarget;

	public float rate = 0.5f;
	public float transitionRatio = 0.1f; // 10% "fake" animation afterwards "real" progress bar

	public void SetProgress(int numModsLoaded, int totalMods)
	{
		mTarget = (float)numModsLoaded / (float)totalMods;
	}

	public void JustFakeIt(float rate)
	{
		mTarget = 1.0f;
		this.rate = rate;
	}

	void Start()
	{
		mAnim = GetComponent<AnimationFX> ();
		mAnim ["Txt_Tip"].ShowLocalizedText ("Tip" + Random.Range (1, NUMTIPS+1));
	}

	void Update()
	{
		if (mAnim.TimeRatio < transitionRatio)
			mAnim.speed = 1.0f; // continue animation like normal
		else
		{
			mAnim.speed = 0.0f; // the progress value drives the animation time

			mCurrent = Ease.Towards(mCurrent, mTarget, rate);

			mAnim.SetTimeRatio(transitionRatio + (1.0f - transitionRatio) * mCurrent);
		}
	}
}
