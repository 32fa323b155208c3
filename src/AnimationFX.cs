using UnityEngine;
using System.Collections.Generic;

public class AnimationFX : MonoBehaviour 
{
	// Tooltip: Animation to play
	public AnimationData data;
	// Tooltip: Current animation time
	public float time;

	// Tooltip: Playback speed of the animation
	public float speed = 1;
	// Tooltip: Repeat effect
	public bool loop = true;
	// Tooltip: Plays the rollover and click sounds of the layers
	public AudioSource audioSource;
	// Tooltip: GUI depth used when drawing
	public int depth;
	// Tooltip: Play a copy of the data asset, so that run-time changes don't touch the shared asset
	public bool instanceData;
	// Tooltip: Set to true to stop drawing
	public bool hide;


	float mPrevTime;


	public float TimeRatio
	{// Obtain what's percentage the animation has been played so far
		get { ApplyTimeConstraints(); return time / data.Length; }
	}

	public void SetTimeRatio(float u)
	{// Alter the percentage the animation played
		time = u * data.Length;
	}

	public void GotoStart()
	{
		time = 0.0f;
	}

	public void GotoEnd()
	{
		time = data.Length;
	}

	public bool AtStart 
	{// Query if the animation is at its start
		get { ApplyTimeConstraints(); return time == 0.0f; }
	}

	public bool AtEnd 
	{// Query if the animation has completed
		get { ApplyTimeConstraints(); return time >= data.Length; }
	}


	AnimationData.Layer mClickedLayer;
	AnimationData.Layer mHoverLayer;
	string mPrevButtonHover = "";

	Dictionary<string, AnimationData.Layer> mIdToLayer;
	int mPauseCount;

	public bool Pause()
	{// Stop the animation (increase pauseCount)
		mPauseCount++;
		return mPauseCount == 1;
	}

	public bool Unpause()
	{// Continue animation from the last point
		if (mPauseCount > 0) mPauseCount--;
		return mPauseCount == 0;
	}

	public bool HasClick
	{// Query global for mouse click
		get { return mClickedLayer != null; }
	}

	public bool Clicked(string id)
	{// Query local for specific named layer mouse click
		return mClickedLayer != null && mClickedLayer.id == id;
	}

	public AnimationData.Layer Click 
	{// Query for mouse click - and then get which layer is clicked - returns null if can't find
		get { return mClickedLayer; }
	}

	public AnimationData.Layer Hover 
	{// Query for mouse hover - and then get which layer is hovered on - returns null if can't find
		get { return mHoverLayer; }
	}


	public void SetLayerText(string layerName, string text)
	{
		var r = data.FindLayer(layerName);
		r.text.defaultText = text;
	}

	public AnimationData.Layer this[string id]
	{
		get 
		{
			if (mIdToLayer == null)
				mIdToLayer = new Dictionary<string, AnimationData.Layer>(data.layers.Count);

			if (mIdToLayer.ContainsKey(id))
				return mIdToLayer[id];
			var layer = data.FindLayer(id);
			if (layer != null) 
				mIdToLayer[id] = layer;
			return layer;
		}
	} // eof - AnimFX[id]

	public void LocalizeText()
	{
		if (LocalizationMgr.Inst)
			foreach (var layer in data.layers)
				if (layer.isReadableText)
					if (LocalizationMgr.Inst.HasEntry(layer.id))
						layer.ShowLocalizedText(layer.id);
	}

	void Awake()
	{
		if (instanceData)
			data = Instantiate(data) as AnimationData;

		mPrevTime = Time.realtimeSinceStartup;

		data.DoUpdate(time);

		if (audioSource == null)
			audioSource = gameObject.AddComponent<AudioSource>();

		LocalizeText();
	}

	void Update()
	{
		var currTime = Time.realtimeSinceStartup;
		if (mPauseCount == 0)
		{
			time += speed * (currTime - mPrevTime);

			ApplyTimeConstraints();
		} // eof if !paused

		var wasNotHovering = mHoverLayer == null;
		mHoverLayer = data.DoUpdate(time);
		if (mHoverLayer != null) // if still hovering on the button
			if (wasNotHovering && mHoverLayer.onRollOver || mHoverLayer.id != mPrevButtonHover)
			{// if hover just started or continues on new button - button sound would be played once
				mPrevButtonHover = mHoverLayer.id;
				audioSource.clip = mHoverLayer.onRollOver;
				audioSource.Play();
			}

		// finally
		mPrevTime = currTime;
	}

	void OnGUI()
	{
		if (hide == false)
		{
			GUI.depth = depth;
			mClickedLayer = data.DoGUI();
			if (mClickedLayer != null && mClickedLayer.onClick)
			{
				audioSource.clip = mClickedLayer.onClick;
				audioSource.Play();
			}
		} // eof if !hide
	}

	// Wraps or clamps the time to the length of the animation
	void ApplyTimeConstraints()
	{
		if (time < 0.0f)
		{// loop play backwards
			if (loop)
			{
				time %= data.Length;
				// we have consumed overshoot so clamp to positive
				time += data.Length;
			}
			else
				time = 0.0f;
		}
		else
		{// loop play forward
			if (loop)
				time %= data.Length;
			else
				if (time > data.Length)
					time = data.Length;
		}
	}
}
