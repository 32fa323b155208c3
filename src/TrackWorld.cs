using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(TimeMgr))]
[RequireComponent(typeof(BlackGuardMgr))]
public partial class TrackWorld : MonoBehaviour
{
	public enum State
	{
		Development,
		Loading,
		PanningOverScene,
		CountingDown,
		Racing,
		EndingFlourish,
	}
	
	public State state = State.Development;
	
	public LoadingUI loadingGuiPrefab;
	public AnimationFX countDownGuiPrefab;
	public AnimationFX hudGuiPrefab;
	public AnimationFX winGuiPrefab;
	public AnimationFX loseGuiPrefab;
	public AnimationFX bufferingGuiPrefab;
	public AnimationFX lapGuiPrefab;
	
	public CycleInput localPlayerPrefab;
	
	public bool doPanOver = true;
	public bool doCountDown = true;
	
	public float minLoadSeconds = 2f;
	
	public int panOverCount = 3;
	public float panOverSeconds = 3f;
	public int currentLap = 0;
	
	public float rollingStartThrottle = .5f;
	
	public int collectiblesSpawned;
	public int collectiblesCollected;
	
	public int blackGuardsDerezzed;
	
	public float playerScore;  	// best is sum of: distance travelled (larger better), time (smaller better), collectibles (larger better), black-guard's derezzed (larger better)
	public float playerTime;	// in total seconds
	public float playerDistance;// total distance in meters
	
	public float winBonus;
	
	public static int initialTrackMod = 0;
	
	static TrackWorld cInst;
	public static TrackWorld Inst { get { return cInst; } }
	
	List<TrackMod> mActiveMods;
	// Index of mActiveMods List.
	int mModHead = 0;
	public int HeadModIndex { get { return mModHead; } }
	// Index of mActiveMods List.
	int mModTail = 0;
	public int NextModIndex { get { return mModTail; } }
	public TrackMod TailMod { get { return mActiveMods[mActiveMods.Count - 1]; } }
	
	ResourceContainer mResourceContainer;
	
	CycleInput mPlayer;
	FlowFieldSensor mPlayerSensor;
	
	AnimationFX mHudGui;
	AnimationFX mBufferingGui;
	AnimationFX mLapGui;
	
	TrackMod mCurrentMod;
	public TrackMod CurrentMod { get { return mCurrentMod; } }
	
	bool mRaceOver = false;
	bool mWin = false;
	
	bool mBuffering = false;
	
	bool mModWasUnloaded = false;
	
	Game.Mod[] mModSet;
	
	void OnEnable()
	{
		cInst = this;
	}
	
	public void OnDisable()
	{
		cInst = null;
	}
	
	public bool IsPlaying { get { return this.state == State.Development || this.state == State.Racing; } }
	public bool HasWon { get { return this.mWin; } }
	public int Score { get { return Mathf.FloorToInt(playerScore); } }
	
	public void OnModStart(TrackMod mod)
	{
		mActiveMods.Add(mod);
		mModTail += 1;
	}
	
	public bool OnEnterMod(TrackMod mod)
	{
		if (mCurrentMod == mod)
			return false;
		
		mCurrentMod.OnExit();
		
		mCurrentMod = mod;

		mPlayerSensor.field = mCurrentMod.GetComponent<FlowField>();
		
		if (state == State.Racing)
		{
			if (Game.Inst.CurrTrack.IsArena)
			{
				if (mod == mActiveMods[0])
				{
					++currentLap;
					
					Game.ArenaTrack arena = Game.Inst.CurrTrack as Game.ArenaTrack;
					
					if (arena.lapCount > 0)
					{
						if (currentLap < arena.lapCount)
						{
							Instantiate(lapGuiPrefab);
						}
						else
						{
							mRaceOver = true;
							mWin = true;
							
							return false;
						}
					}
				}
			}
			else if (mod == TailMod)
			{
				if (Game.Inst.CurrTrack.IsSurvival)
				{
					EnterBufferingState();
				}
				else
				{
					mRaceOver = true;
					mWin = true;
					
					return false;
				}
			}
		}
		
		return true;
	}
	
	public void OnNeighborhoodExit(TrackMod mod)
	{
		if (!Game.Inst.CurrTrack.IsArena)
		{
			// When we have left a neighborhood, we need to unload tracks who now exist more
			// than one neighborhood away from us.
			if (mod.Index < mCurrentMod.Index && mod.Index >= mModHead)
			{
				// If we leave a neighborhood with multiple tracks, that may mean we have to
				// unload more than one.
				int toRemove = mod.Index - mModHead + 1;
				
				for (int i = 0; i < toRemove; ++i)
				{
			        Destroy(mActiveMods[i].gameObject);
				}
			
				mModHead = mod.Index + 1;
				mActiveMods.RemoveRange(0, toRemove);
				mModWasUnloaded = true;
			}
		}
	}
	
	public void LoseRace()
	{
		if (state == State.Racing)
		{
			mRaceOver = true;
			mWin = Game.Inst.SurvivalMode;
		}
	}
	
	IEnumerator Start()
	{
		if (Game.Inst != null)
		{
			Game.Inst.Attribs["SkipIntro"] = "true";
			
			mActiveMods = new List<TrackMod>(Game.Inst.CurrTrack.bootstrapMods.Count);
		}
		else
		{
			mActiveMods = new List<TrackMod>(1);
		}
		
		mResourceContainer = gameObject.AddComponent<ResourceContainer>();
			
		TimeMgr.Inst.SetUnlockedTimeScale(1f);
		
		if (Game.Inst != null)
		{
			yield return StartCoroutine(Loading());
			
			if (doPanOver)
			{
				yield return StartCoroutine(PanningOverScene());
			}
			
			if (Game.Inst.CurrTrack.IsSurvival)
			{
				StartCoroutine(SurvivalMode());
			}
			
			if (Application.isEditor)
				mCurrentMod = mActiveMods[initialTrackMod < (mActiveMods.Count - 1) ? initialTrackMod : mActiveMods.Count - 1];
			else
				mCurrentMod = mActiveMods[0];
			
			Transform playerStartLocation = mCurrentMod.playerStartLocation;
			
			mPlayer = Instantiate(localPlayerPrefab, playerStartLocation.position, playerStartLocation.rotation) as CycleInput;
			mPlayer.name = "PlayerCycle";
			mPlayerSensor = mPlayer.GetComponent<FlowFieldSensor>();
			mPlayerSensor.field = mCurrentMod.GetComponent<FlowField>();
			
			mCurrentMod.OnEnter();
			
			if (doCountDown)
			{
				yield return StartCoroutine(CountingDown());
			}
			
			yield return StartCoroutine(Racing());
			
			TimeMgr.Inst.Lock();
			
			if (mWin)
			{
				// NOTE: Using logistic curve is nice for giving rises up to meeting the expected values, and then pretty much horizontal after
				
				if (Game.Inst.SurvivalMode)
				{
					winBonus = Mathf.Lerp(0f, Game.Inst.survivalPointsMax, Gauss.NormalizedLogisticCurve(playerDistance / Game.Inst.survivalExpectedMeters));
				}
				else
				{
					winBonus = Mathf.Lerp(Game.Inst.simulationPointsMax, 0f, Gauss.NormalizedLogisticCurve(playerTime / Game.Inst.simulationExpectedSeconds));
				}
				
				playerScore += winBonus;
			}
			
			yield return StartCoroutine(EndingFlourish());
		}
		else
		{
			yield break;
		}
	}
	
	IEnumerator Loading()
	{
		state = State.Loading;
		
		Application.backgroundLoadingPriority = ThreadPriority.High;
		
		LoadingUI loadingUI = Instantiate(loadingGuiPrefab) as LoadingUI;
		
		int initialCullingMask = Camera.main.cullingMask;
		Camera.main.cullingMask = 0x0100;

		float t = Time.time;
		
		int numTotalTracks = Game.Inst.CurrTrack.bootstrapMods.Count;
		loadingUI.SetProgress(0, numTotalTracks);
		
		foreach (var mod in Game.Inst.CurrTrack.BootstrapMods)
		{
			mod.resource.Retain();
			mResourceContainer.Register(mod.resource);
			
			yield return mod.resource.PendingLoad;
			
			yield return mod.resource.AddToLevel();
			
			loadingUI.SetProgress(mActiveMods.Count, numTotalTracks);
		}
		
		if (Time.time - t < minLoadSeconds)
		{
			yield return new WaitForSeconds(minLoadSeconds - (Time.time - t));
		}
		
		Destroy(loadingUI.gameObject);
		
		Camera.main.cullingMask = initialCullingMask;
		
		Application.backgroundLoadingPriority = ThreadPriority.Low;
	}
	
	IEnumerator CountingDown()
	{
		state = State.CountingDown;
		
		mPlayer.enabled = false;
		
		mPlayer.GetComponent<CycleActuator>().input.throttle = rollingStartThrottle;
		
		mHudGui = Instantiate(hudGuiPrefab) as AnimationFX;
		
		while (!mHudGui.AtEnd)
			yield return null;
		
		AnimationFX fx = Instantiate(countDownGuiPrefab) as AnimationFX;
		
		float speed = fx.speed;
		
		fx.speed = 0f;
		
		while (!fx.AtEnd)
		{
			fx.time += speed * Time.deltaTime;
			
			yield return null;
		}
		
		Destroy(fx.gameObject);
	}
	
	IEnumerator Racing()
	{
		state = State.Racing;
		
		mRaceOver = false;
		
		mPlayer.enabled = true;
		
		while (!mRaceOver)
		{
			yield return null;
		}
		
		if (mPlayer)
		{
			mPlayer.enabled = false;
		}
	}
	
	IEnumerator EndingFlourish()
	{
		state = State.EndingFlourish;
		
		if (mWin)
			Instantiate(winGuiPrefab);
		else
			Instantiate(loseGuiPrefab);
		
		if (mHudGui)
			mHudGui.speed = -1f;
		
		if (mWin)
		{
			float start = Time.realtimeSinceStartup;
			while (Time.realtimeSinceStartup - start < 1f)
			{
				yield return null;
				Time.timeScale = 1f - Time.realtimeSinceStartup + start;
			}
			Time.timeScale = 0f;
			
			bool changed = false;
			foreach (var unlocked in Game.Inst.CurrTrack.unlocks)
			{
				changed |= UnlockMgr.Inst.UnlockTrack(unlocked, true);
			}
			
			if (changed)
			{
				Game.Inst.Save();
			}
		}
		
		while (mHudGui && !mHudGui.AtStart)
		{
			yield return null;
		}
		
		if (mHudGui)
			Destroy(mHudGui.gameObject);
	}
	
	void EnterBufferingState()
	{
		if (!mBuffering)
		{
			mBuffering = true;
			
			mBufferingGui = Instantiate(bufferingGuiPrefab) as AnimationFX;
			
			TimeMgr.Inst.Lock();
			Time.timeScale = 0f;
			Application.backgroundLoadingPriority = ThreadPriority.High;
		}
	}

	IEnumerator FinishBuffering()
	{
		while (mActiveMods.Count < ((Game.SurvivalTrack)Game.Inst.CurrTrack).bufferingComplete)
		{
			yield return StartCoroutine(LoadRandomMod());
		}
			
		TimeMgr.Inst.Unlock();
		
		Destroy(mBufferingGui.gameObject);
		mBufferingGui = null;
		
		Application.backgroundLoadingPriority = ThreadPriority.Low;
		
		mBuffering = false;
	}
	
	IEnumerator SurvivalMode()
	{
		Game.SurvivalTrack survivalTrack = Game.Inst.CurrTrack as Game.SurvivalTrack;
		
		Set<Game.Mod> mods = Game.Inst.CurrTrack.ModSet;
		
		mModSet = new Game.Mod[mods.Count];
		mods.CopyTo(mModSet);
		
		while (!mRaceOver)
		{
			// Buffer if we have fallen below the minimum number of Mods.
			if (mActiveMods.Count < survivalTrack.minimumConcurrent)
			{
				EnterBufferingState();
				
				yield return StartCoroutine(FinishBuffering());
			}
			
			// If we have space for another Mod, we should start loading it!
			while (mActiveMods.Count < survivalTrack.maximumConcurrent)
			{
				yield return StartCoroutine(LoadRandomMod());
				
				if (mBuffering)
				{
					yield return StartCoroutine(FinishBuffering());
				}
			}
			
			// Wait until a Mod has been unloaded.
			while (!mModWasUnloaded)
			{
				yield return null;
			}
			
			mModWasUnloaded = false;
			
			yield return null;
		}
	}
	
	IEnumerator LoadRandomMod()
	{
		Game.Mod mod = FindNext();
		
		if (mod == null)
		{
			Game.Inst.ReturnToTrackMenu(false, Score);
		}
		else
		{
			mod.resource.Retain();
			mResourceContainer.Register(mod.resource);
			
			yield return mod.resource.PendingLoad;
			
			// Because we are not loading from a thread, AsyncOperation's will be immediately available, and yielding will cause unneccessary GC.
			if (Application.backgroundLoadingPriority == ThreadPriority.High)
			{
				mod.resource.AddToLevel(false);
			}
			else
			{
				yield return mod.resource.AddToLevel();
			}
		}
	}
	
	Game.Mod FindNext()
	{
		return FindNext(null, null);
	}
	
	/// <summary>
	/// Finds the next Mod we could load given the parameters. NOTE: This function recursively calls itself!!! This is why the parameters are so funky.
	/// </summary>
	/// <returns>
	/// The next.
	/// </returns>
	/// <param name='prospectiveNext'>
	/// The next mod we'd want to put as our next, we check this to ensure correct Height.
	/// </param>
	/// <param name='prospectiveBounds'>
	/// Used to keep track of all Mods that we have checked so far.
	/// </param>
	Game.Mod FindNext(Game.Mod prospectiveNext, VoxelAABB prospectiveBounds)
	{
		int initialModIndex = UnityEngine.Random.Range(0, mModSet.Length);
		int modIndex = initialModIndex;
		
		while(!Validate(mModSet[modIndex], prospectiveNext, prospectiveBounds))
		{
			modIndex = (modIndex + 1) % mModSet.Length;
			if (modIndex == initialModIndex)
			{
				return null;
			}
		}
		
		return mModSet[modIndex];
	}
	
	bool Validate(Game.Mod mod, Game.Mod prospectiveNext, VoxelAABB prospectiveBounds)
	{
		if (prospectiveNext != null)
		{
			// First lets validate that this mod <b>mod</b> has the same enter height as the mod we want to go after it.
			if (mod.data.enterHeight != prospectiveNext.data.exitHeight)
			{
				return false;
			}
		}
		else
		{
			// Then we need to check <b>mod</b>'s enter height against our exit height
			if (mod.data.enterHeight != TailMod.data.exitHeight)
			{
				return false;
			}
		}
		
		// Let us check if the Bounds are going to be correct.
		VoxelAABB bounds = mod.data.LocalBounds;
		
		if (prospectiveBounds != null)
		{
			bounds.AttachTo(prospectiveBounds);
		}
		else
		{
			bounds.AttachTo(TailMod.Bounds);
		}
		
		// Make sure Mod <b> mod</b>doesn't overlap any loaded Mods.
		foreach (TrackMod m in mActiveMods)
		{
			if (!bounds.IsDisjoint(m.Bounds))
			{
				return false;
			}
		}
		
		// No Dead Ends!
		if (prospectiveNext == null && FindNext(mod, bounds) == null)
		{
			return false;
		}
		
		return true;
	}
}
