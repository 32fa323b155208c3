/*
 * Chains one Bezier piece between each pair of consecutive nodes and stores numSamples points
 * spaced evenly by arc length along the whole chain, each with its position, unit direction and
 * parameter within its own piece. Running totals of the piece lengths show which piece holds each
 * target distance, and bisection on that piece's LengthTo finds the parameter. The bounds are the
 * union of the pieces' convex hull extents.
 */
using System;
using UnityEngine;

/// <summary>
/// Parametric Spline Curve
/// </summary>
[Serializable] public class UniformlySampledSpline
{
  private struct UniformlySampledBezier
  {
    public Bezier curve;
    public float length;

    /// <summary>
    /// Bisects on 0..1 until LengthTo(midpoint) is within 0.1 of u times length, an absolute
    /// tolerance in length units. After 100 halvings it logs a warning and returns the last
    /// midpoint. LengthTo must grow with its argument.
    /// </summary>
    public float ParametricByDistance (float u)
    {
      float target = u * length;
      float a = 0;
      float b = 1;
      float midpoint = 0.5f;
      for (int i = 0; i < 100; ++i)
      {
        float d = target - curve.LengthTo(midpoint);
        if (((d < 0) ? -d : d) < 0.1f)
          return midpoint;
        else if (d > 0)
          a = midpoint;
        else
          b = midpoint;
        midpoint = a + 0.5f * (b - a);
      }
      Debug.LogWarning("Bisection Failed to Converge");
      return midpoint;
    }
  }

  public class Sample
  {
    /// <summary>
    /// This is the parameter within the sample's own piece, not along the whole spline.
    /// </summary>
    public float u;
    public Vector3 position = Vector3.zero;
    public Vector3 direction = Vector3.forward;
  }

  public Sample[] samples;
  public Vector3 boundsMin;
  public Vector3 boundsMax;

  public void SampleBezierNodes (int numSamples, Transform[] nodes)
  {
    // Two samples cover only the two ends. At least two nodes are needed, since pieces[0] is read.
    if (numSamples < 2) numSamples = 2;
    UniformlySampledBezier[] pieces = new UniformlySampledBezier[nodes.Length - 1];
    for (int i = 0; i < pieces.Length; ++i)
    {
      Bezier.CreateFromNodes(nodes[i], nodes[i+1], out pieces[i].curve);
      pieces[i].length = pieces[i].curve.LengthTo(1);
    }
    // acc[i] is the length through piece i; pieces of length 3, 5 and 2 give 3, 8 and 10.
    float[] acc = new float[pieces.Length];
    float total = 0;
    for (int i = 0; i < pieces.Length; ++i)
    {
      total += pieces[i].length;
      acc[i] = total;
    }
    // inclusive bounds
    samples = new Sample[numSamples];
    int col = 0;
    Sample s = new Sample();
    s.position = nodes[0].position;
    s.direction = pieces[0].curve.DerivAt(0).normalized;
    s.u = 0;
    samples[0] = s;
    s = new Sample();
    s.position = nodes[nodes.Length-1].position;
    s.direction = pieces[pieces.Length-1].curve.DerivAt(1).normalized;
    s.u = 1;
    samples[numSamples-1] = s;
    for (int i = 1; i < numSamples - 1; ++i)
    {
      s = new Sample();
      // For example, with total 10 and 5 samples, i = 2 targets distance 5. col then stops at
      // piece 1 (running total 8), and the fraction searched is (5 - 3) / (8 - 3) = 0.4. Targets
      // increase with i, so col only moves forward.
      float nth = (total * i / (numSamples - 1));
      while (acc[col] < nth) ++col;
      if (col == 0)
        s.u = pieces[col].ParametricByDistance(nth / acc[col]);
      else
        s.u = pieces[col].ParametricByDistance((nth - acc[col-1]) / (acc[col] - acc[col-1]));
      s.position = pieces[col].curve.PositionAt(s.u);
      s.direction = pieces[col].curve.DerivAt(s.u).normalized;
      samples[i] = s;
    }
    boundsMin = pieces[0].curve.ConvexHullMin;
    boundsMax = pieces[0].curve.ConvexHullMax;
    for (int i = 1; i < pieces.Length; ++i)
    {
      boundsMin = Vector3.Min(boundsMin, pieces[i].curve.ConvexHullMin);
      boundsMax = Vector3.Max(boundsMax, pieces[i].curve.ConvexHullMax);
    }
  }
  
  /// <summary>
  /// Draws samples.Length - 1 straight segments through the samples, which exist only after
  /// SampleBezierNodes has run.
  /// </summary>
  public void DrawGizmos()
  {
    for (int i = 0; i < samples.Length-1; ++i)
    {
      Gizmos.DrawLine(samples[i].position, samples[i+1].position);
    }
  }
}
