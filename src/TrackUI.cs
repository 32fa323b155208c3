/*
 * Track gallery screen with four thumbnail buttons, Btn_Track1 to Btn_Track4. Start dims all four
 * with the locked image, then CreateUnlocks builds one TrackChoice per unlocked pair and lights
 * the thumbnails of pairs that have a playable track. A thumbnail click moves the highlight layer
 * toward a frameSteps time and swaps the title, description and difficulty text. CurrentChoice
 * returns the selected entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TrackChoice {
	public AnimationData.Layer iconLayer;
	public UnlockMgr.TrackPair pair;
	public int page;
}

[RequireComponent(typeof(AnimationFX))]
public class TrackUI : MonoBehaviour {
	public float highlightSpeed = 1;
	
	private AnimationFX anim;
	public float targetTime = 0;
	private AnimationData.Layer highlightLayer;
	public Texture2D[] unlockedTrackImages;
	public Texture2D lockedTrackImage;
	
	public float[] frameSteps; // ref into the fx graph for exact spots to highrlight. 
	
	public float frameStart = 1.5f;
	
	public TrackChoice[] unlocks;

	public int currentChoice = 0;
	public int currentPage = 0; // page of track gallery.
	
	public void Start () {
		anim        = (AnimationFX)GetComponent(typeof(AnimationFX));
		highlightLayer = anim["Btn_TrackSelected"];
		highlightLayer.forceRefresh = true;
		
		targetTime = frameStart;
		
		for(var i = 1; i < 5; i++) {
			var thumbnail = anim["Btn_Track" + i];
			
			thumbnail.SetImage(lockedTrackImage);
			thumbnail.tintMod.a = 0.5f;
		}
		
		CreateUnlocks();
		
		// initial text:
		anim["Txt_TrackTitle"].ShowLocalizedText("TrackTitle1");
		anim["Txt_TrackDescription"].ShowLocalizedText("TrackDescription1");
		anim["Txt_EasyDifficulty"].ShowLocalizedText("TrackDifficulty1");
	}
	
	public void Update () {
		
		// The highlight fades in with the screen animation. Alpha is TimeRatio * 3 - 0.5, clamped,
		// so it stays 0 up to a ratio of 1/6 and is fully opaque from 0.5.
		highlightLayer.tintMod.a = Mathf.Clamp01(anim.TimeRatio * 3 - 0.5f);
		
		if (anim.HasClick && anim.Click.id.StartsWith("Btn_Track")) {
			TrackSelection();	
		}
 		
		// Advances the highlight layer's time toward targetTime at highlightSpeed every frame.
		highlightLayer.StepTimeTowards(targetTime, highlightSpeed);
	}
	
	public TrackChoice CurrentChoice() {
		return unlocks[currentChoice];
	}
	
	public void CreateUnlocks() {
		var unlockList = new List<TrackChoice>();
		var i = 0;
		foreach (UnlockMgr.TrackPair pair in UnlockMgr.Inst.FindAllUnlockedTrackPairs) {
			var trackChoice = new TrackChoice();
			
			// this assumes that a track will have a thumbnail image in the proper order...
			trackChoice.iconLayer = anim["Btn_Track" + (i % 4 + 1)];
			trackChoice.pair = pair;
			trackChoice.page = Mathf.FloorToInt(i / 4);

			if (trackChoice.pair.HasUnlockedSimulationTrack || trackChoice.pair.HasUnlockedSurvivalTrack) {
				// unlockedTrackImages is indexed by the overall position i, so it needs an entry
				// for every listed pair. Pairs with neither track unlocked keep the locked image.
				trackChoice.iconLayer.SetImage(unlockedTrackImages[i]);
				trackChoice.iconLayer.tintMod.a = 1;
			}
				
			i++;
			unlockList.Add(trackChoice);
		}
		unlocks = unlockList.ToArray();
	}
	
	public void SetTargetTime(int frameStep) {
		targetTime = this.frameSteps[frameStep];
	}

	private void TrackSelection () {
		// The last character of the button id gives the slot number 1 to 4, e.g. Btn_Track3 gives
		// 3.
		var choice = int.Parse(anim.Click.id.Substring(anim.Click.id.Length - 1));
		
		// A slot with no pair is ignored. With 6 unlocks on page 1, slot 3 gives index 1*4+3-1 =
		// 6, which is not below 6, so the method returns.
		if(currentPage * 4 + choice - 1 >= unlocks.Length) return;
		
		currentChoice = currentPage * 4 + choice - 1;
		
		// The highlight target and the text keys below depend only on the slot, not on the page.
		targetTime = frameSteps[choice - 1];
	
		anim["Txt_TrackTitle"].ShowLocalizedText("TrackTitle" + choice);
		anim["Txt_TrackDescription"].ShowLocalizedText("TrackDescription" + choice);
		anim["Txt_EasyDifficulty"].ShowLocalizedText("TrackDifficulty" + choice);
	}
}
