/*
 * Moves this object along Bezier segments, one between each pair of neighbouring nodes. Each
 * frame, time advances by speed. ComputeTime maps it to mTime in 0..1 according to animType, and
 * ComputeTransform splits that into a segment and a local parameter to get position and rotation.
 */
using UnityEngine;

public class PathFX : MonoBehaviour
{
	public Transform[] nodes;
	public AnimationType animType;
	public RotationType rotType;

	public float time;
	public float speed = 1.0f;
	// Tooltip: Draws the Bezier Spline path as gizmos
	public bool drawGizmos = true;

	Transform mRoot;

	public float ComputedTime 
	{
		get { return mTime; }
	}

	void Start()
	{
		mRoot = this.transform;
		
		mTime = time;
		ComputeTime();
		
		Vector3 pos;
		Quaternion rot;
		ComputeTransform(mTime, out pos, out rot);
		mRoot.position = pos;
		mRoot.rotation = rot;
	}

	void OnDrawGizmos()
	{
		if (nodes.Length > 1 && drawGizmos)
		{
			Gizmos.color = Color.yellow;			
			Vector3 p0;
			Quaternion rotation;
			const int ticks = 10;
			
			for (int t = 0; t < (nodes.Length - 1)*ticks; ++t)
			{
				var t0 = (t + 0.0f) / ((float)(nodes.Length-1) * ticks);
				var t1 = (t + 1.0f) / ((float)(nodes.Length-1) * ticks);
				
				ComputeTransform(t0, out p0, out rotation);
				Vector3 p1;
				ComputeTransform(t1, out p1, out rotation);
				
				Gizmos.DrawLine(p0, p1);
			}
		}
	}
	
	void Update()
	{
		time += speed * Time.deltaTime;
		ComputeTime();
		
		Vector3 pos;
		Quaternion rot;
		ComputeTransform(mTime, out pos, out rot);
		mRoot.position = pos;
		
		if (rotType != RotationType.None)
			mRoot.rotation = rot;
	}
	
	void ComputeTime()
	{
		mTime = time;		
		switch (animType)
		{
		case AnimationType.Clamp:
			mTime = time < 0.0f ? 0.0f : time > 1.0f ? 1.0f : time;
			break;
			
		case AnimationType.Loop:
			// Loop also wraps negative time: -0.25 % 1 is -0.25, and adding 1 gives 0.75.
			mTime = time % 1.0f;
			mTime = mTime < 0.0f ? mTime + 1.0f : mTime;
			break;
			
		case AnimationType.Oscillate:
			// Time 0 gives 0, 0.5 gives 1, and 1 gives 0 again, so the object moves back and forth
			// once per unit of time.
			mTime = 0.5f * (1.0f - Mathf.Cos(time * 2.0f*Mathf.PI));
			break;
		}
	}

	Bezier mCurrBezier;
	Quaternion mPrev;
	Quaternion mNext;
	int mCurrIndex = -1;

	void ComputeTransform(float t, out Vector3 position, out Quaternion rotation)
	{
		{
			// With four nodes there are three segments: t 0.5 gives a 1.5, which is segment 1 at
			// local 0.5.
			var a = t * (nodes.Length-1);
			
			int newIndex = Mathf.FloorToInt(a);
			// The segment curve and its end rotations are rebuilt only when the index changes.
			if (newIndex != mCurrIndex)
			{
				// then load new interpolation points
				mCurrIndex = newIndex;
				// At t 1 the index is one past the last segment, so the last segment is used and
				// the local parameter below becomes 1.
				if (newIndex >= nodes.Length-1)
					newIndex = nodes.Length - 2;
				
				Bezier.CreateFromNodes(nodes[newIndex],
				                       nodes[newIndex+1], out mCurrBezier);

				mPrev = nodes[newIndex].rotation;
				mNext = nodes[newIndex+1].rotation;
			}

			a = (t < 1.0f) ? (a - newIndex) : 1.0f;
			position = mCurrBezier.PositionAt(a);
		
			switch(rotType)
			{
			case RotationType.Slerp:
				rotation = Quaternion.Slerp(mPrev, mNext, a);
				break;
				
			case RotationType.Look:
				rotation = Quaternion.LookRotation(mCurrBezier.DerivAt(a));
				break;
				
			default:
				rotation = Quaternion.identity;
				break;
			}
		}
	}

	float mTime;

	public enum AnimationType
	{
		Clamp,
		Loop,
		Oscillate,
	}

	public enum RotationType
	{
		Look,
		Slerp,
		None,
	}
}
