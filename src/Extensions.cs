/*
 * Helpers for graph nodes and points. DistanceTo measures distance on the horizontal x–z plane
 * only, so (0, 5, 0) to (3, 0, 4) gives 5. RoundToNearestInterval snaps a value to a grid step.
 */
using UnityEngine;

public static class Extensions
{
    public static float DistanceTo(this Node node, Node target)
    {
        return (float)System.Math.Sqrt(Mathf.Pow((target.Position.x - node.Position.x), 2) + Mathf.Pow((target.Position.z - node.Position.z), 2));
    }

    public static float DistanceTo(this Vector3 position, Vector3 target)
    {
        return (float)System.Math.Sqrt(Mathf.Pow((target.x - position.x), 2) + Mathf.Pow((target.z - position.z), 2));
    }

    /// <summary>
    /// Rounds to the nearest multiple of interval, with halves rounding up. For interval 5, 7.5
    /// gives 10, 6 gives 5 and -8 gives -10.
    /// </summary>
    public static float RoundToNearestInterval(this float val, float interval)
    {
        // C# % keeps the sign of val, so negative values reach the second branch; for example, −8
        // % 5 is −3.
        float remainder = val % interval;

        if (remainder >= interval / 2f)
        {
            return val - remainder + interval;
        }
        else if (remainder < -interval / 2f)
        {
            return val - remainder - interval;
        }
        else
        {
            return val - remainder;
        }
    }
}
