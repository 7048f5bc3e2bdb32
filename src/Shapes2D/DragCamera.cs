/*
 * Pans the main camera with a mouse drag and toggles its orthographic size between 1 and 7.35 when
 * two clicks come within 0.3 seconds. Each press stores the cursor and camera positions, and each
 * frame while the button is held the camera is set relative to that stored position.
 */
using UnityEngine;

namespace Shapes2D {
    public class DragCamera : MonoBehaviour {
        private Vector3 anchor;
        private Vector3 origin;
        private bool dragging;
        private bool zoomed;

        private float lastClick;

        void LateUpdate() {
            if(Input.GetMouseButtonDown(0)) {
                float time = Time.time;
                if(time - lastClick < .3f) {
                    zoomed = !zoomed;

                    if(zoomed) {
                        Camera.main.orthographicSize = 1;
                    }
                    else {
                        Camera.main.orthographicSize = 7.35f;
                    }
                }
                lastClick = time;
                dragging = true;
                anchor = Input.mousePosition;
                origin = Camera.main.transform.position;
            }

            if(Input.GetMouseButtonUp(0)) {
                dragging = false;
            }

            if(dragging) {
                // Adding half the screen size centres the drag offset on the screen, and
                // subtracting the camera's x and y leaves only the world distance dragged, so a
                // zero offset gives zero movement.
                Vector3 worldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition - anchor - new Vector3(-Screen.width / 2, -Screen.height / 2, Camera.main.transform.position.z)) - new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, 0);
                Camera.main.transform.position = origin - worldPosition;
            }
        }
    }
}
