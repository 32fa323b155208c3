/*
 * Owns Time.timeScale for the track. Locks nest: while locked the callers own the time scale,
 * and the last Unlock restores the unlocked scale. When it goes away the time scale is 1 again.
 */
using UnityEngine;

public class TimeMgr : MonoBehaviour
{
    private static TimeMgr cInst;
    public static TimeMgr Inst { get { return cInst; } }

    private int mLocks;
    private float mUnlockedTimeScale = 1f;

    void OnEnable()
    {
        cInst = this;
    }

    // Inst stays set: a late Unlock (a pause screen going with the same scene) must still land.
    void OnDisable()
    {
        mUnlockedTimeScale = 1f;
        Time.timeScale = 1f;
    }

    public void SetUnlockedTimeScale(float s)
    {
        mUnlockedTimeScale = s;
        if (mLocks == 0) Time.timeScale = s;
    }

    public void Lock()
    {
        ++mLocks;
    }

    public void Unlock()
    {
        if (--mLocks == 0) Time.timeScale = mUnlockedTimeScale;
    }
}
