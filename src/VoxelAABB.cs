/*
 * Models a track piece as an integer-grid box placed with quarter-turn rotations about the
 * vertical axis. Each box holds an entry frame and an exit frame in its own grid coordinates, set
 * with SetEnterLocation and SetExitLocation. AttachTo then sets localToWorld so the entry frame
 * lands on the previous box's exit frame, which must already be placed. WorldMin, WorldMax and
 * IsDisjoint work on the placed box, and InMeters converts grid units to metres for Unity
 * positions and gizmos.
 */
using UnityEngine;

public class VoxelAABB
{
	/// <summary>
	/// Metres per grid unit along x and z; the next field gives metres per unit of height along y.
	/// </summary>
	public static float kSizeToMeter = 35;
	public static float kHeightToMeter = 14.5f;

	/// <summary>
	/// Return a copy of the object.
	/// </summary>
	public VoxelAABB Clone()
	{
		// Vector and Matrix are structs, so the copy shares no state with this box.
		VoxelAABB clone = new VoxelAABB(size.x, size.y, size.z);
		clone.localToWorld = localToWorld;
		clone.enterToLocal = enterToLocal;
		clone.exitToLocal = exitToLocal;
		return clone;
	}

  public VoxelAABB(int sizeX, int sizeY, int sizeZ)
  {
    size.x = sizeX;
    size.y = sizeY;
    size.z = sizeZ;
  }

  public Vector WorldMin
  {
    get
    {
      // Transforms the origin and the far corner and orders them per axis, since a rotation can
      // flip which corner is smaller. For example, size (2,1,3) turned 180 degrees at the origin
      // sends (2,1,3) to (-2,1,-3), so min is (-2,0,-3).
      return Vector.Min(Vector.Zero * localToWorld, size * localToWorld);
    }
  }

  public Vector WorldMax
  {
    get
    {
      return Vector.Max(Vector.Zero * localToWorld, size * localToWorld);
    }
  }

  public Vector3 TransformPosition
  {
    // World position of the local origin, in metres.
    get { return (Vector.Zero * localToWorld).InMeters; }
  }
  public Quaternion TransformRotation
  {
    get 
    {
      // This is the image of grid +z under localToWorld. Used as Unity's forward, it also sends
      // Unity's +x to grid +x, so the quaternion matches the grid rotation.
      Vector3 n = new Vector3(-localToWorld.uz, 0, localToWorld.ux);
			return Quaternion.LookRotation(n);
    }
  }
  
  public bool IsDisjoint(VoxelAABB v)
  {
    Vector min = WorldMin, max = WorldMax;
    Vector otherMin = v.WorldMin, otherMax = v.WorldMax;
    // Boxes that only share a face count as disjoint, because the tests use <=.
    return max.x <= otherMin.x || otherMax.x <= min.x ||
      max.y <= otherMin.y || otherMax.y <= min.y ||
      max.z <= otherMin.z || otherMax.z <= min.z;
  }

	public enum Side
	{
		North,
		South,
		East,
		West
	}

	public void SetEnterLocation(Side side, int pos, int height)
	{
		// Entry frames point into the box, with their origin on the chosen face. Their one-unit
		// span runs along the frame's local -z, which is why the clamp range shifts by one on
		// North and West. For example, North uses uz -1, which maps local -z to box -x, so pos
		// ranges over 1..size.x.
		height = Mathf.Clamp(height, 0, size.y - 1);
		enterToLocal.t.y = height;

		switch (side)
		{
		case Side.North:
			pos = Mathf.Clamp(pos, 1, size.x);
			enterToLocal.t.x = pos;
			enterToLocal.t.z = size.z;
			enterToLocal.ux = 0;
			enterToLocal.uz = -1;
			break;
		case Side.South:
			pos = Mathf.Clamp(pos, 0, size.x - 1);
			enterToLocal.t.x = pos;
			enterToLocal.t.z = 0;
			enterToLocal.ux = 0;
			enterToLocal.uz = 1;
			break;
		case Side.East:
			pos = Mathf.Clamp(pos, 0, size.z - 1);
			enterToLocal.t.x = size.x;
			enterToLocal.t.z = pos;
			enterToLocal.ux = -1;
			enterToLocal.uz = 0;
			break;
		case Side.West:
			pos = Mathf.Clamp(pos, 1, size.z);
			enterToLocal.t.x = 0;
			enterToLocal.t.z = pos;
			enterToLocal.ux = 1;
			enterToLocal.uz = 0;
			break;
		}
	}

	public void SetExitLocation(Side side, int pos, int height)
	{
		// Mirrors SetEnterLocation, but exit frames point out of the box, so the shifted ranges
		// fall on South and East instead.
		height = Mathf.Clamp(height, 0, size.y - 1);
		exitToLocal.t.y = height;
		
		switch (side)
		{
		case Side.North:
			pos = Mathf.Clamp(pos, 0, size.x - 1);
			exitToLocal.t.x = pos;
			exitToLocal.t.z = size.z;
			exitToLocal.ux = 0;
			exitToLocal.uz = 1;
			break;
		case Side.South:
			pos = Mathf.Clamp(pos, 1, size.x);
			exitToLocal.t.x = pos;
			exitToLocal.t.z = 0;
			exitToLocal.ux = 0;
			exitToLocal.uz = -1;
			break;
		case Side.East:
			pos = Mathf.Clamp(pos, 1, size.z);
			exitToLocal.t.x = size.x;
			exitToLocal.t.z = pos;
			exitToLocal.ux = 1;
			exitToLocal.uz = 0;
			break;
		case Side.West:
			pos = Mathf.Clamp(pos, 0, size.z - 1);
			exitToLocal.t.x = 0;
			exitToLocal.t.z = pos;
			exitToLocal.ux = -1;
			exitToLocal.uz = 0;
			break;
		}
	}
	
	/// <summary>
	/// A local point goes into the entry frame through the inverse of enterToLocal and is read as a
	/// point in prev's exit frame. It then passes through prev's exit and placement, so this box's
	/// entry frame coincides with prev's exit frame in world space.
	/// </summary>
	public void AttachTo(VoxelAABB prev)
	{
    // Y rotation matrix
    // | u.x 0 -u.z |
    // | 0   1  0   |
    // | u.z 0  u.x |

    // A @ B : B first, then A
    // pos(mod) = exitTransform * enterTransform * pos (enter, local). enter
    // exit * prev vox
    localToWorld = -enterToLocal * prev.exitToLocal * prev.localToWorld;
	}

  public void DrawGizmos()
  {
    Vector min = WorldMin, max = WorldMax;
    Vector3 v;

		Vector start = Vector.Zero;
		Vector3 scale;
		float yScale = VoxelAABB.kHeightToMeter;
		float xzScale = VoxelAABB.kSizeToMeter;

		// Entry and exit frames in world grid coordinates; their origins anchor the blue and green
		// slabs.
		Matrix enter = enterToLocal * localToWorld;
		Matrix exit = exitToLocal * localToWorld;

		float thickness = 1.0f;
		Color color = Color.blue;
		color.a = 0.5f;
		Gizmos.color = color;

		// A frame with uz 0 faces along x, so its slab is thin in x and one unit wide in z.
		if (enter.uz == 0)	// x-axis
			scale = new Vector3(thickness, yScale, xzScale);
		else	// z-axis
			scale = new Vector3(xzScale, yScale, thickness);

		Vector move = start * enter;
		v = (move.InMeters);
		v.y += 0.5f * yScale;

		// Shifts half a unit toward the frame's -z side to centre on the one-unit span, and half
		// the thickness inward so the slab sits inside the box face. Exit frames face outward, so
		// their thickness shift below has the opposite sign.
		if (enter.ux == 1)
		{
			v.z -= 0.5f * xzScale;
			v.x += 0.5f * thickness;
		}
		else if (enter.ux == -1)
		{
			v.z += 0.5f * xzScale;
			v.x -= 0.5f * thickness;
		}
		else if (enter.uz == 1)
		{
			v.x += 0.5f * xzScale;
			v.z += 0.5f * thickness;
		}
		else	// uz == -1
		{
			v.x -= 0.5f * xzScale;
			v.z -= 0.5f * thickness;
		}

		Gizmos.DrawCube(v, scale);

		color = Color.green;
		color.a = 0.5f;
		Gizmos.color = color;

		if (exit.uz == 0)	// x-axis
			scale = new Vector3(thickness, yScale, xzScale);
		else	// z-axis
			scale = new Vector3(xzScale, yScale, thickness);
		
		Vector move2 = start * exit;
		v = (move2.InMeters);
		v.y += 0.5f * yScale;
		
		if (exit.ux == 1)
		{
			v.z -= 0.5f * xzScale;
			v.x -= 0.5f * thickness;
		}
		else if (exit.ux == -1)
		{
			v.z += 0.5f * xzScale;
			v.x += 0.5f * thickness;
		}
		else if (exit.uz == 1)
		{
			v.x += 0.5f * xzScale;
			v.z -= 0.5f * thickness;
		}
		else	// uz == -1
		{
			v.x -= 0.5f * xzScale;
			v.z += 0.5f * thickness;
		}
		
		Gizmos.DrawCube(v, scale);

		Gizmos.color = Color.yellow;

    // Render the voxel's boundary box.
    v = (max - min).InMeters;
    // The wire box spans the world bounds, centred between min and max in metres.
    Vector3 center = min.InMeters + 0.5f * v;
    Gizmos.DrawWireCube(center, v);
  }

	public struct Vector
	{
    public int x, y, z;
    /// <summary>
    /// Integer grid coordinates, with y counting height units.
    /// </summary>
    public Vector(int x, int y, int z)
    {
      this.x = x; this.y = y; this.z = z;
    }
    public override string ToString()
    {
      return "<" + x + ", " + z + ">";
    }

    public static Vector Zero
    {
      get
      {
        Vector v = new Vector(0, 0, 0);
        return v;
      }
    }
    public static Vector One
    {
      get
      {
        Vector v = new Vector(1, 0, 1);
        return v;
      }
    }
    public static Vector UnitX 
    {
      get
      {
        Vector v = new Vector(1, 0, 0);
        return v;
      }
    }
    public static Vector UnitZ
    {
      get
      {
        Vector v = new Vector(0, 0, 1);
        return v;
      }
    }

		/// <summary>
		/// Scales x and z by kSizeToMeter and y by kHeightToMeter; for example, (1, 2, 1) becomes
		/// (35, 29, 35).
		/// </summary>
		public Vector3 InMeters
		{
			get
			{
				Vector3 v = new Vector3(VoxelAABB.kSizeToMeter * x, VoxelAABB.kHeightToMeter * y, VoxelAABB.kSizeToMeter * z);
				return v;
			}
		}

    public static Vector Min(Vector u, Vector v)
    {
      Vector result;
      result.x = u.x < v.x ? u.x : v.x;
      result.y = u.y < v.y ? u.y : v.y;
      result.z = u.z < v.z ? u.z : v.z;
      return result;
    }

    public static Vector Max(Vector u, Vector v)
    {
      Vector result;
      result.x = u.x > v.x ? u.x : v.x;
      result.y = u.y > v.y ? u.y : v.y;
      result.z = u.z > v.z ? u.z : v.z;
      return result;
    }

    public static Vector operator - (Vector v)
    {
      Vector result;
      result.x = -v.x;
      result.y = -v.y;
      result.z = -v.z;
      return result;
    }

    public static Vector operator + (Vector u, Vector v)
    {
      Vector result;
      result.x = u.x + v.x;
      result.y = u.y + v.y;
      result.z = u.z + v.z;
      return result;
    }

    public static Vector operator - (Vector u, Vector v)
    {
      Vector result;
      result.x = u.x - v.x;
      result.y = u.y - v.y;
      result.z = u.z - v.z;
      return result;
    }

    public static Vector operator * (int scalar, Vector u)
    {
      Vector result;
      result.x = scalar * u.x;
      result.y = scalar * u.y;
      result.z = scalar * u.z;
      return result;
    }

    public static Vector operator * (Vector u, int scalar)
    {
      Vector result;
      result.x = scalar * u.x;
      result.y = scalar * u.y;
      result.z = scalar * u.z;
      return result;
    }
  }

	// 3D Transformation Matrix
	// [ ux  0  -uz  x ]
	// [ 0   1   0   y ]
	// [ uz  0  ux   z ]
	// [ 0   0   0   1 ]
	public struct Matrix
	{
    /// <summary>
    /// Rotation is kept as the cosine ux and sine uz of a quarter-turn angle, each -1, 0 or 1, and
    /// t is the translation applied after it.
    /// </summary>
    public int ux, uz;
    public Vector t;

    public Matrix(int x, int y, int z, int deg) : this()
    {
      this.t.x = x; this.t.y = y; this.t.z = z;
      this.Degrees = deg;
    }

    public int Degrees
    {
      get
      {
	      if (uz == 1)
          return 90;
        else if (ux == -1)
          return 180;
        else if (uz == -1)
          return 270;
        else
          return 0;
      }
      set
      {
        // Any value is first mapped into 0..359, and anything other than 90, 180 or 270 gives 0
        // degrees. For example, -90 becomes 270 (ux 0, uz -1), and 45 gives the identity rotation.
        int degrees = value % 360;
        switch (degrees >= 0 ? degrees : degrees + 360)
        {
        case 90:
          ux = 0; uz = 1; break;
        case 180:
          ux = -1; uz = 0; break;
        case 270:
          ux = 0; uz = -1; break;
        default:
          ux = 1; uz = 0; break;
        }
      }
    }

    public static Matrix operator - (Matrix m)
    {
      // Inverts rotate-then-translate by undoing the translation first, then rotating by the
      // opposite angle (uz negated).
      Matrix tInv = new Matrix();
      tInv.ux = 1; tInv.uz = 0; tInv.t = -m.t;
			Matrix rInv = new Matrix();
      rInv.ux = m.ux; rInv.uz = -m.uz;
      rInv.t.x = 0; rInv.t.y = 0; rInv.t.z = 0;
      return tInv * rInv;
    }

    // commutative with same translation.
    // com = (same t), (total rotation)
    // opposite = (-t), (opp rotation)
		public static Vector operator *(Vector v, Matrix t)
		{
			// Row-vector form: rotates about y, then adds t. At 90 degrees (ux 0, uz 1), (1,0,0)
			// goes to (0,0,1).
			Vector result = new Vector(
        t.ux * v.x - t.uz * v.z + t.t.x,
        v.y + t.t.y,
        t.uz * v.x + t.ux * v.z + t.t.z);
      return result;
		}
    public static Matrix operator *(Matrix t1, Matrix t0)
    {
      Matrix result;
      // t1 * t0 applies t1 first and then t0, so v * (t1 * t0) equals (v * t1) * t0, and the
      // quarter-turn angles add in the rotation part.
      result.ux = t0.ux * t1.ux - t0.uz * t1.uz;
      result.uz = t0.uz * t1.ux + t0.ux * t1.uz;
      result.t.x = t0.ux * t1.t.x - t0.uz * t1.t.z + t0.t.x;
      result.t.y = t1.t.y + t0.t.y;
      result.t.z = t0.uz * t1.t.x + t0.ux * t1.t.z + t0.t.z;
			return result;
		}

    public static Matrix Identity
    {
      get
      {
        // Zero degrees sets ux to 1.
        Matrix m = new Matrix(0, 0, 0, 0);
        return m;
      }
    }
	}

	public Vector size;
  /// <summary>
  /// Field initializers leave all three matrices at identity until they are set.
  /// </summary>
  public Matrix localToWorld = Matrix.Identity;
	public Matrix enterToLocal = Matrix.Identity;
	public Matrix exitToLocal = Matrix.Identity;
}
