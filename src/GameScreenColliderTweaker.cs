/*
 * At start, creates one trigger BoxCollider2D tagged "ScreenEdge" per configured edge, each the
 * size of the camera's view and placed just outside it.
 */
using UnityEngine;

public class GameScreenColliderTweaker : MonoBehaviour
{
    [System.Serializable]
    public struct ScreenEdgeConfig
    {
        public Vector3 edgeVector;
    }

    /// <summary>
    /// Viewport points, each component 0 to 1; 0.5 on an axis means no shift along it.
    /// </summary>
    public ScreenEdgeConfig[] edges;

    private void Awake()
    {

    }

    void Start()
    {
        Camera cam = this.GetComponent<Camera>();

        foreach(ScreenEdgeConfig edge in edges)
        {
            var edgeGO = new GameObject();
            var edgeCollider = edgeGO.AddComponent<BoxCollider2D>();
            var bounds = new Bounds();
            edgeCollider.isTrigger = true;
            bounds.center = cam.ViewportToWorldPoint(edge.edgeVector);
            // Encapsulating all four view corners makes the bounds cover the whole view, so its
            // centre ends at the view centre.
            Vector3[] viewportCorners = new Vector3[] { Vector3.zero, Vector3.up, Vector3.right, Vector3.up + Vector3.right };
            foreach (Vector3 corner in viewportCorners)
            {
                bounds.Encapsulate(cam.ViewportToWorldPoint(corner));
            }


            edgeGO.tag = "ScreenEdge";
            edgeGO.transform.parent = this.transform;
            edgeCollider.size = bounds.extents * 2;
            // Shifts by 4 * extents * (v - 0.5): v = 1 gives two extents, one full view width,
            // placing the collider just past that edge.
            edgeGO.transform.position = bounds.center + new Vector3(bounds.extents.x * 4 * (edge.edgeVector.x - 0.5f), bounds.extents.y * 4 * (edge.edgeVector.y - 0.5f));
        }
    }
}
