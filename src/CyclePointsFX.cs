/*
 * OnPoints rounds the points down and shows a popup at the player cycle's screen position.
 */
using System;

using UnityEngine;

using Boo.Lang;

[Serializable]
public class CyclePointsFX : MonoBehaviour
{
	public PointsFX pointsFX;
	public Transform playerCycle;

	public void OnPoints(float points)
	{
		int shownPoints = Mathf.FloorToInt(points);
			
		pointsFX.ShowPopup(Camera.main.WorldToScreenPoint(playerCycle.position), shownPoints, true);
	}
}
