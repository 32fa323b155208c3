/*
 * Keeps the list of at most MaxCount active guards and registers any guards already in the scene
 * at Start. BlackGuard registers itself once ready and unregisters when killed or disabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BlackGuardMgr : MonoBehaviour
{
  public const int MaxCount = 3;

  public List<BlackGuard> guards;

  private static BlackGuardMgr cInst;
  public static BlackGuardMgr Inst { get { return cInst; } }

  void OnEnable()
  {
    cInst = this;
  }

  void OnDisable()
  {
    cInst = null;
  }

	void Start()
	{
		var objs = UnityEngine.Object.FindObjectsOfType( typeof( BlackGuard ) );
		foreach( BlackGuard g in objs )
		{
			Register( g );
		}
	}

  public bool Register(BlackGuard guard)
  {
    if (guards.Count < MaxCount)
    {
      // Pairs the newcomer with each listed guard in both directions through IgnoreRibbon.
      for (int i = 0; i < guards.Count; ++i)
      {
        BlackGuard g = guards[i];
        g.Cycle.IgnoreRibbon(guard.Ribbon);
        guard.Cycle.IgnoreRibbon(g.Ribbon);
      }
      guards.Add(guard);
      return true;
    }
    // The list is full; BlackGuard destroys itself on this false.
    return false;
  }

  public bool Unregister(BlackGuard guard)
  {
    int index = guards.IndexOf(guard);
    if (index >= 0)
    {
      guards.RemoveAt(index);
      return true;
    }
    return false;
  }
}
