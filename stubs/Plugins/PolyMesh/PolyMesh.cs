// Stand-in for the asset-store PolyMesh component (a polygon outline that builds a mesh). There is
// no rendering here, so BuildMesh builds nothing; subclasses read the outline fields.
using System.Collections.Generic;
using UnityEngine;

public class PolyMesh : MonoBehaviour
{
    public List<Vector3> points = new List<Vector3>();
    public List<Vector3> edgePoints = new List<Vector3>();
    public Vector2 uvPosition;
    public Vector2 uvScale;

    public virtual void BuildMesh()
    {
    }
}
