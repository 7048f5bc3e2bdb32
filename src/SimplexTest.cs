/*
 * Places five circles of random radius inside the camera view, spreads them apart, then shows each
 * one as a sphere. Start runs as a coroutine: it first gathers, for each circle, the grid points
 * where it fits on screen, then picks random starting spots. Next it runs 1000 rounds of random
 * moves, keeping a move only if it brings the circle no closer to any other, and finally spawns
 * the spheres.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SimplexTest : MonoBehaviour {
    CircleCollider2D p1;
    CircleCollider2D p2;
    CircleCollider2D p3;

    public float radiusMin;
    public float radiusMax;


    IEnumerator Start() {
        List<ConfigDataContext> contexts = new List<ConfigDataContext>();

        int pointsCount = 5;

        for (int i = 0; i < pointsCount; i++) {
            var context = new ConfigDataContext();
            context.suitablePositions = new List<Vector3>();
            context.radius = Mathf.Lerp(radiusMin, radiusMax, Random.value);
            contexts.Add(context);

            // Each plane passes through the middle of one viewport edge, with its normal taken
            // from this object's axes; a point counts only if it lies more than the radius from
            // all four, so the whole circle stays inside.
            var leftPlane = new Plane(transform.right, Camera.main.ViewportToWorldPoint(new Vector3(0f, 0.5f)));
            var rightPlane = new Plane(-transform.right, Camera.main.ViewportToWorldPoint(new Vector3(1f, 0.5f)));
            var upPlane = new Plane(-transform.up, Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 1f)));
            var downPlane = new Plane(transform.up, Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0f)));

            for (int j = 0; j < 50; j++) {
                for (int k = 0; k < 50; k++) {
                    // Samples a 50 by 50 grid in viewport space with step 0.02, from 0 up to 0.98
                    // on each axis.
                    Vector3 wPos = Camera.main.ViewportToWorldPoint(new Vector3(j / 50f, k / 50f));
                    if (new[] { leftPlane, rightPlane, upPlane, downPlane }
                        .All(u => u.GetDistanceToPoint(wPos) > context.radius)) {
                        context.suitablePositions.Add(wPos);
                    }
                }
            }

            // Waits one frame after each circle so the sampling is spread over frames.
            yield return null;
        }

        foreach (var context in contexts) {
            // A circle with no fitting grid point leaves Count at 0 and the index read fails, so
            // every radius must fit on screen.
            context.usedPosition = context.suitablePositions[Random.Range(0, context.suitablePositions.Count)];
        }

        for (int k = 0; k < 1000; k++) {
            foreach (var context in contexts) {
                var randomPosition = context.suitablePositions[Random.Range(0, context.suitablePositions.Count)];
                Vector3? betterPosition = randomPosition;
                foreach (var secContext in contexts) {

                    if (context != secContext) {
                        // A candidate is rejected if it is nearer to any other circle than the
                        // current position is, so accepted moves never shrink this circle's
                        // distances to the others.
                        if (Vector3.Distance(randomPosition, secContext.usedPosition) < Vector3.Distance(context.usedPosition, secContext.usedPosition)) {
                            betterPosition = null;
                            break;
                        }
                    }
                }

                if (betterPosition != null) {
                    context.usedPosition = (Vector3)betterPosition;
                }
            }
        }

        int offset = 0;
        Vector3 normDir = new Vector3(Random.value - Random.value, Random.value - Random.value).normalized;
        Vector3 perpDir = Vector3.Cross(normDir, Vector3.forward);

        foreach (var context in contexts) {
            var tr = GameObject.CreatePrimitive(PrimitiveType.Sphere).transform;
            // Spheres are spaced one unit apart along z and scaled to the circle's diameter.
            tr.position = context.usedPosition + Vector3.forward * offset++;
            tr.localScale = context.radius * Vector3.one * 2f;
        }
    }

    private class ConfigDataContext {
        public float radius;
        public List<Vector3> suitablePositions;
        public Vector3 usedPosition;
    }
}
