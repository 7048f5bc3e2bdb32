/*
 * Moves the game camera along eased one-second paths and temporarily zooms it onto a target. Awake
 * places the camera under a newly created anchor. Setting TargetPos restarts a shared timer, and
 * Update eases the anchor's position and up direction, then the camera's local position, along
 * that timer. When the local move arrives, standard movement stops and OnMovementComplete fires.
 * FocusOn pauses the timer and zooms in with DOTween, optionally following the target. FocusOff
 * zooms back out and resumes the timer, and GameClose restores the starting pose.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class GameSceneCamera : MonoBehaviour {
    public static event Action<Vector3> OnLocalMovement = (Vector3 p) => { };
    public static event Action OnMovementComplete = () => { };
    public static event Action<bool> OnMovementStateChange = (bool m) => { };

    Transform _parent;

    Camera _gameCamera;

    Vector3 startPos;
    Vector3 destPos;

    float startAt;
    /// <summary>
    /// Elapsed time saved by FocusOn, so that FocusOff can resume the eased move at the same point.
    /// </summary>
    float timeDiff;

    Vector3 localCameraPosOld;
    Vector3 localCameraPosTarget;

    bool localMovementComplete;

    Vector3 _LookatStart;
    Vector3 _LookatEnd;
    bool _zoom;

    Transform _followTarget;
    bool _isFollowTarget;
    Vector3 _followPos;

    bool _standardMove = true;

    void Awake() {
        DefaultObject<GameSceneCamera>.Value = this;

        // The anchor copies the camera's pose, so after reparenting the camera keeps its world
        // pose with a zero local offset.
        GameObject go = new GameObject("Camera anchor");
        go.transform.position = transform.position;
        go.transform.rotation = transform.rotation;

        _parent = go.transform;

        transform.parent = go.transform;

        _gameCamera = GetComponent<Camera>();
    }

    void Start() {
        TargetPos = transform.parent.position;
        LookatStart = transform.parent.position;
        LookatEnd = transform.parent.position + transform.up;
        LookatEndOld = LookatEnd;
        LookatStartOld = LookatStart;

        localCameraPosOld = transform.localPosition;
        localCameraPosTarget = transform.localPosition;

        DefaultObject<IGameManager>.Value.OnGameContinue += FocusOff;
        DefaultObject<IGameManager>.Value.OnPreGameBegin += GameBegin;
        DefaultObject<IGameManager>.Value.OnPreGameClose += GameClose;
    }

    void OnDestroy() {
        DefaultObject<IGameManager>.Value.OnGameContinue -= FocusOff;
        DefaultObject<IGameManager>.Value.OnPreGameBegin -= GameBegin;
        DefaultObject<IGameManager>.Value.OnPreGameClose -= GameClose;
        DefaultObject<IGameManager>.Value.OnPreGameContinue -= FocusOff;

        transform.DOComplete();
        GetComponent<Camera>().DOComplete();
    }

    public Camera Camera {
        get {
            return _gameCamera;
        }
    }

    public float GetHeight() {
        // Orthographic size is half the visible height. Size 6 gives 12 units tall and, at 16:9,
        // about 21.3 units wide.
        return _gameCamera.orthographicSize * 2f;
    }

    public float GetWidth() {
        return GetHeight() * _gameCamera.aspect;
    }

    public Quaternion GetRotation() {
        return transform.rotation;
    }

    public Vector3 StartPos {
        get {
            return startPos;
        }
    }

    public Vector3 TargetPos {
        get {
            return destPos;
        }
        set {
            // Restarts the timer from the anchor's current position. Setting StandardMove also
            // broadcasts OnMovementStateChange(true).
            startAt = Time.time;
            startPos = transform.parent.position;
            destPos = value;
            StandardMove = true;
        }
    }

    public bool LocalMovementComplete {
        get {
            return localMovementComplete;
        }
    }

    public Vector3 TargetLocalCameraPos {
        get {
            return localCameraPosTarget;
        }
        set {
            // Leaves startAt alone, so the move uses the last TargetPos timer. If that timer
            // started over a second ago, the camera jumps straight to the target.
            localCameraPosOld = transform.localPosition;
            localCameraPosTarget = value;

            localMovementComplete = false;
        }
    }

    Vector3 LookatStartOld {
        get;
        set;
    }

    Vector3 LookatEndOld {
        get;
        set;
    }

    public Vector3 LookatStart {
        get {
            return _LookatStart;
        }
        set {
            // The previous value is kept so Update can blend from the old look direction to the
            // new one.
            LookatStartOld = _LookatStart;
            _LookatStart = value;
        }
    }

    public Vector3 LookatEnd {
        get {
            return _LookatEnd;
        }
        set {
            LookatEndOld = _LookatEnd;
            _LookatEnd = value;
        }
    }

    public bool StandardMove {
        get {
            return _standardMove;
        }
        private set {
            // Broadcasts on every assignment, even when the value is unchanged.
            _standardMove = value;
            OnMovementStateChange(value);
        }
    }

    public void FocusOn(Transform target, bool follow, int zoom, Action onComplete = null) {
        // While zoomed, further focus requests are ignored until FocusOff runs.
        if(_zoom) {
            return;
        }

        _zoom = true;

        timeDiff = Time.time - startAt;

        StandardMove = false;

        _isFollowTarget = follow;
        _followTarget = target;

        if(follow) {
            // A follow focus also ends on OnPreGameContinue. FocusOff's _zoom check turns the
            // later OnGameContinue call into a no-op.
            DefaultObject<IGameManager>.Value.OnPreGameContinue += FocusOff;
        }
        else {
            transform.DOMove(target.position.ToXYVector3(transform.position.z), 2);
        }

        _gameCamera.DOOrthoSize(4f, 2)
            .OnComplete(() => { if(onComplete != null) { onComplete(); } });
    }

    void FocusOff() {
        if(!_zoom) {
            return;
        }

        DefaultObject<IGameManager>.Value.OnPreGameContinue -= FocusOff;

        _zoom = false;

        _isFollowTarget = false;

        // Standard movement resumes only when the zoom-out finishes. startAt is then shifted so
        // that the elapsed time equals timeDiff again.
        transform.DOLocalMove(localCameraPosTarget, 0.5f);
        _gameCamera.DOOrthoSize(6f, 0.5f)
            .OnComplete(() => {
                startAt = Time.time - timeDiff;

                StandardMove = true;
            });
    }

    public void Update() {
        if(StandardMove) {
            // The easing factor is 0.5 + 0.5·sin(t·π − π/2), with t clamped to 0–1 s. t = 0 gives
            // 0, t = 0.5 gives 0.5 and t = 1 gives 1.
            transform.parent.position = Vector3.Lerp(startPos, destPos,
                (.5f + .5f * Mathf.Sin(Mathf.Clamp01(Time.time - startAt) * Mathf.PI - Mathf.PI / 2)));

            transform.parent.up = Vector3.Lerp(LookatEndOld - LookatStartOld, LookatEnd - LookatStart,
                (.5f + .5f * Mathf.Sin(Mathf.Clamp01(Time.time - startAt) * Mathf.PI - Mathf.PI / 2)));

            // Euler angles lie in 0–360, so any X or Y tilt is removed and only the Z rotation is
            // kept.
            if(transform.parent.rotation.eulerAngles.x > 0 || transform.parent.rotation.eulerAngles.y > 0) {
                transform.parent.rotation = Quaternion.Euler(Vector3.forward * transform.parent.rotation.eulerAngles.z);
            }

            LocalMovement(localCameraPosOld, localCameraPosTarget);
        }
    }

    void FixedUpdate() {
        if(!StandardMove && _isFollowTarget) {
            // This uses Unity's null check, so if the target is destroyed the camera keeps heading
            // to the last known position.
            if(_followTarget) {
                _followPos = _followTarget.position.ToXYVector3(transform.position.z);
            }
            
            // Here deltaTime is the fixed step. At 0.02 s the camera covers 14% of the remaining
            // distance per step.
            transform.position = Vector3.Lerp(transform.position, _followPos, (7f * Time.deltaTime));
        }
    }

    void LocalMovement(Vector3 oldPos, Vector3 newPos) {
        transform.localPosition = Vector3.Lerp(oldPos, newPos,
                (.5f + .5f * Mathf.Sin(Mathf.Clamp01(Time.time - startAt) * Mathf.PI - Mathf.PI / 2)));

        // Vector2.Distance compares X and Y only. The flag makes arrival run once per
        // TargetLocalCameraPos assignment.
        if(Vector2.Distance(transform.localPosition, newPos) < .01f && !localMovementComplete) {
            transform.localPosition = newPos;

            localMovementComplete = true;
            StandardMove = false;

            OnMovementComplete();
        }

        OnLocalMovement(transform.localPosition);
    }

    void GameBegin() {
        // Hooked to OnPreGameBegin, which is raised only when restarting from the closed state.
        StandardMove = true;
    }

    void GameClose() {
        // Resets the anchor, zoom, focus and all targets to one pose, so nothing moves until new
        // targets are set.
        transform.parent = _parent;
        transform.parent.position = -10f * Vector3.forward;
        transform.parent.rotation = Quaternion.identity;

        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;

        _gameCamera.orthographicSize = 6f;

        StandardMove = true;

        DefaultObject<IGameManager>.Value.OnPreGameContinue -= FocusOff;
        _zoom = false;
        _isFollowTarget = false;

        localMovementComplete = false;

        TargetPos = transform.parent.position;
        LookatStart = transform.parent.position;
        LookatEnd = transform.parent.position + transform.up;
        LookatEndOld = LookatEnd;
        LookatStartOld = LookatStart;

        localCameraPosOld = transform.localPosition;
        localCameraPosTarget = transform.localPosition;
    }
}
