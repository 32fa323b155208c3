/*
 * Tracks which tracks are unlocked, pairing each non-sibling track with its survival sibling, and
 * saves or restores unlock state as a list of level ids. The static Inst points at the instance
 * enabled most recently, and its object is kept across scene loads. Unlocking sets a track's flag
 * and can spawn a notification from trackUnlockedGuiPrefab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Game))]
public class UnlockMgr : MonoBehaviour
{
    public const string JsonKey = "um";
    private static UnlockMgr cInst;

    public AnimationFX trackUnlockedGuiPrefab;

    public static UnlockMgr Inst {
        get { return cInst; }
    }

    /// <summary>
    /// A non-sibling track with its survival sibling if it has one; the pair counts as locked only
    /// when neither present track is unlocked.
    /// </summary>
    public struct TrackPair
    {
        public Game.Track simulationTrack;
        public Game.Track survivalTrack;

        public bool HasUnlockedSimulationTrack {
            get { return simulationTrack != null && simulationTrack.isUnlocked; }
        }

        public bool HasUnlockedSurvivalTrack {
            get { return survivalTrack != null && survivalTrack.isUnlocked; }
        }

        public bool IsLocked {
            get {
                return (simulationTrack == null || !simulationTrack.isUnlocked) &&
                    (survivalTrack == null || !survivalTrack.isUnlocked);
            }
        }
    }

    /// <summary>
    /// Yields one pair per non-sibling track in AllTracks order; the struct is copied at each
    /// yield, so reusing the local gives every consumer its own values.
    /// </summary>
    public IEnumerator<TrackPair> FindAllTrackPairs {
        get {
            TrackPair pair = new TrackPair();
            foreach (Game.Track track in Game.Inst.AllTracks) {
                if (!track.isSurvivalSibling) {
                    pair.simulationTrack = track;
                    pair.survivalTrack = null;

                    if (track.HasSurvivalSibling) {
                        pair.survivalTrack =
                            Game.Inst.FindTrack(track.survivalSibling);
                    }

                    yield return pair;
                }
            }
        }
    }

    /// <summary>
    /// Unlike FindAllTrackPairs, builds a full list, keeps pairs with at least one unlocked track
    /// and sorts them by the simulation track's orderId ascending, so orderIds 5, 2, 9 come out as
    /// 2, 5, 9.
    /// </summary>
    public IEnumerable<TrackPair> FindAllUnlockedTrackPairs {
        get {
            TrackPair pair;
            List<TrackPair> pairs = new List<TrackPair>(Game.Inst.TrackCount);
            foreach (Game.Track track in Game.Inst.AllTracks) {
                if (!track.isSurvivalSibling) {
                    pair.simulationTrack = track;
                    pair.survivalTrack = null;

                    if (track.HasSurvivalSibling) {
                        pair.survivalTrack = Game.Inst.FindTrack(
                                track.survivalSibling);
                    }

                    if (!pair.IsLocked) {
                        pairs.Add(pair);
                    }
                }
            }

            pairs.Sort(delegate(TrackPair x, TrackPair y) {
                int xi = x.simulationTrack.orderId;
                int yi = y.simulationTrack.orderId;
                if (xi < yi) return -1;
                if (xi > yi) return 1;
                return 0;
            });
            return pairs;
        }
    }

    public void QueueNotification(string label, string msg)
    {
        AnimationFX anim =
            (Instantiate(trackUnlockedGuiPrefab) as AnimationFX);
        anim["Txt_TrackUnlocked"].ShowLocalizedText(label);
        anim["Txt_ClusCircuit"].ShowLocalizedText(msg);
    }

    /// <summary>
    /// Returns true only when the id names a locked track; unknown or already unlocked ids change
    /// nothing.
    /// </summary>
    public bool UnlockTrack(string id, bool showGUI)
    {
        Game.Track track = Game.Inst.FindTrack(id);
        if ((track != null) && !track.isUnlocked) {
            track.isUnlocked = true;

            if (showGUI) {
                AnimationFX anim =
                    (Instantiate(trackUnlockedGuiPrefab) as AnimationFX);
                anim["Txt_ClusCircuit"].ShowLocalizedText(track.id);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Saves only unlocked tracks none of whose unlocks are unlocked yet. Example: if A unlocks B
    /// and both are unlocked, A is left out and B's levelId is stored as a string, provided B's own
    /// unlocks are still locked.
    /// </summary>
    public ArrayList ToJson()
    {
        ArrayList unlockList = new ArrayList();

        foreach (Game.Track track in Game.Inst.AllTracks) {
            bool canAddTrack = true;

            foreach (string unlockedId in track.unlocks) {
                Game.Track unlockedTrack = Game.Inst.FindTrack(unlockedId);

                if (unlockedTrack.isUnlocked) {
                    canAddTrack = false;
                    break;
                }
            }

            if (canAddTrack && track.isUnlocked) {
                // This track is not unlocking any other track && it's unlocked.
                unlockList.Add(Convert.ToString(track.levelId));
            }
        }

        return unlockList;
    }

    /// <summary>
    /// Each saved id is converted to an int and unlocks the first track with that levelId, without
    /// showing GUI; ids that match no track are skipped.
    /// </summary>
    public void FromJson(ArrayList unlocked)
    {
        foreach (object dubLevelId in unlocked) {
            int levelId = Convert.ToInt32(dubLevelId);

            foreach (Game.Track track in Game.Inst.AllTracks) {
                if (track.levelId == levelId) {
                    UnlockTrack(track.id, false);
                    break;
                }
            }
        }
    }

    void OnEnable()
    {
        cInst = this;
    }

    void Start()
    {
        DontDestroyOnLoad(this);
    }
}
