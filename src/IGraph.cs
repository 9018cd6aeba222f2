/*
 * Declares the navigation queries: space checks, paths to a point or object, and the nearest
 * traversable Node.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IGraph
{
    bool IsSpaceAvailable(Vector3 position);
    List<Vector3> GetPath(Vector3 start, Vector3 end);
    List<Vector3> GetPathToGameObject(Vector3 start, GameObject target);
    Node GetTraversableGridLocationClosestTo(Vector3 target);
}
