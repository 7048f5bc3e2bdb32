/*
 * Background tile of one galaxy that scrolls down as the camera moves locally and can show a
 * capture marker for the next galaxy. Init picks the background sprite by index and sets the
 * position. SetPositionOffset records start and end points and subscribes to camera local
 * movement. Each event then moves the galaxy down by twice the camera's local y, until the camera
 * reports completion or, for a galaxy starting above zero, it reaches the bottom, where it snaps
 * to zero and raises OnOldGalaxyDestroy.
 */
using UnityEngine;

public class Galaxy : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer _background;

    [SerializeField]
    private SpriteRenderer _stars;

    [SerializeField]
    private SpriteRenderer _fog;

    [SerializeField]
    private Transform _newGalaxyCapture;

    private Vector3 _capturePos;

    private Vector3 _localPosStart;

    private Vector3 _localPosEnd;

    private float startAt;

    public static event System.Action OnOldGalaxyDestroy = () => { };

    public Galaxy Init(int index, Vector3 pos)
    {
        name = "Galaxy_" + index;
        _background.sprite = ResourcesHolder.GetGalaxiesProperties().Galaxies[index].GalaxyBackground;

        transform.localPosition = pos;

        _localPosStart = pos;

        _newGalaxyCapture.gameObject.SetActive(false);

        return this;
    }

    private void OnDestroy()
    {
        if (_newGalaxyCapture)
        {
            Destroy(_newGalaxyCapture.gameObject);
        }

        GameSceneCamera.OnLocalMovement -= ChangeLocalPosition;
        GameSceneCamera.OnLocalMovement -= ChangeLocalPosition;
    }


    public void SetPositionOffset()
    {
        _localPosStart = transform.localPosition;
        // The end point lies twice the camera's target local y below the start, matching the
        // movement per event.
        _localPosEnd = _localPosStart - Vector3.up * DefaultObject<GameSceneCamera>.Value.TargetLocalCameraPos.y * 2;
        GameSceneCamera.OnLocalMovement += ChangeLocalPosition;
    }

    public void ChangeLocalPosition(Vector3 pos)
    {
        if (DefaultObject<GameSceneCamera>.Value.LocalMovementComplete)
        {
            GameSceneCamera.OnLocalMovement -= ChangeLocalPosition;
            return;
        }

        // Starting at y 10, a camera local y of 4 puts the galaxy at 2, and 5 puts it at 0.
        transform.localPosition = _localPosStart - Vector3.up * pos.y * 2;

        if (_localPosStart.y > 0f)
        {
            if (transform.localPosition.y < 0.1f)
            {
                // Sets x and y to zero and keeps z.
                transform.localPosition = Vector3.forward * transform.localPosition.z;
                GameSceneCamera.OnLocalMovement -= ChangeLocalPosition;
                OnOldGalaxyDestroy();
            }
        }
    }

    public void EnableCapture()
    {
        if (_newGalaxyCapture.gameObject.activeSelf)
            return;

        _newGalaxyCapture.gameObject.SetActive(true);
        // Unparenting keeps the marker in place in the world; OnDestroy removes it because it no
        // longer goes with the galaxy.
        _newGalaxyCapture.parent = null;
        // Placed half a galaxy height above the end point, converted from the parent's space.
        _newGalaxyCapture.position = transform.parent.TransformPoint(_localPosEnd + Vector3.up * GetHeight() / 2).ToVector2();
        _newGalaxyCapture.localScale = Vector3.one * 1.2f;
    }

    public float GetHeight()
    {
        // World height of the sprite; for example, size 10 at scale 1.5 gives 15.
        return _background.size.y * _background.transform.localScale.y;
    }
}
