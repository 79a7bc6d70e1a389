/*
 * Creates a child object with a MeshLineRenderer and draws one line through the given points.
 * Before drawing, the points are converted from this connector's local space to world space.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeConnector : MonoBehaviour
{
    private MeshLineRenderer renderedLine = null;

    /// <summary>
    /// Each call creates another child line object and points renderedLine at the newest one.
    /// </summary>
    public void BuildConnector(List<Vector3> points, Material mat)
    {
        GameObject line = new GameObject("ChallengeConnector");
        this.renderedLine = line.AddComponent<MeshLineRenderer>();
        this.renderedLine.transform.parent = transform;
        this.renderedLine.gameObject.layer = CommonConfig.LAYER_INDEX_STRIP;
        this.renderedLine.facingCamera = CameraManager.GetInstance().GetSubViewCamera();
        this.renderedLine.SetMaterial(mat);
        this.renderedLine.SetLineWidth(45.0f);

        // Draw the line based on the points given to the connector
        if (this.renderedLine != null)
        {
            this.renderedLine.DrawLine(this.GetViewRelativeControlPoints(points), false);
        }
    }

    /// <summary>
    /// Each point goes through transform.TransformPoint, keeping its order, so callers pass local
    /// points and get world points back. For example, with the connector at (10,0,0) and no
    /// rotation or scale, (1,2,0) becomes (11,2,0).
    /// </summary>
    private List<Vector3> GetViewRelativeControlPoints(List<Vector3> nonTransformedPoints)
    {
        List<Vector3> controlPoints = new List<Vector3>();

        for (int i = 0; i < nonTransformedPoints.Count; i++)
        {
            controlPoints.Add(transform.TransformPoint(nonTransformedPoints[i]));
        }

        return controlPoints;
    }

    internal class ControlPoint
    {
        public Vector3 pt = Vector3.zero;
        public bool isAnchor = false;

        public ControlPoint(Vector3 p, bool a)
        {
            pt = p;
            isAnchor = a;
        }
    }
}
