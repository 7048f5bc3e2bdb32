/*
 * Pooled energy pickup that the ship collects only while flying free between planets. Init places
 * it, picks its spin direction at random, remembers it as the last spawned energy and records how
 * many planets had been passed. It subscribes to game close and to camera movement completion, and
 * OnDisable drops both, so each reuse subscribes once. Collecting raises OnCollect with its pose
 * before the base pickup logic, and deactivating returns it to the pool.
 */
using UnityEngine;

public class Energy : PickUpBase
{
    public static event System.Action<Vector2, Quaternion> OnCollect = (Vector2 p, Quaternion r) => { };

    [SerializeField]
    private Transform _tutorialLight;

    private int _screenSpawnNumber;

    private CircleCollider2D _circleCollider;

    private static Energy _lastSpawnedEnergy;

    public static Energy GetLastSpawnedEnergy { get { return _lastSpawnedEnergy; } }

    public float GetRadius { get { return _circleCollider.radius; } }

    protected override void Awake()
    {
        base.Awake();
        _circleCollider = GetComponent<CircleCollider2D>();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        DefaultObject<IGameManager>.Value.OnGameClose -= Deactivate;
        GameSceneCamera.OnMovementComplete -= DestroyWhenInvisible;

        // The tutorial light is switched off on disable, so a reused energy starts without it.
        _tutorialLight.gameObject.SetActive(false);
    }

    public override void OnTriggerEnter2D(Collider2D other)
    {
        if (DefaultObject<Ship>.Value && DefaultObject<Ship>.Value.ShipState == eShipState.OutOrbit)
        {
            base.OnTriggerEnter2D(other);
        }
    }

    public void Init(Vector3 pos, Quaternion rotation, Transform parent)
    {
        transform.position = pos;

        transform.rotation = rotation;

        transform.SetParent(parent);

        _lastSpawnedEnergy = this;

        // About half of the instances spin the other way.
        _rotatingSpeed = (Random.value > 0.5f) ? -_rotatingSpeed : _rotatingSpeed;

        _screenSpawnNumber = DefaultObject<IGameManager>.Value.PlanetPassedCount();

        DefaultObject<IGameManager>.Value.OnGameClose += Deactivate;
        GameSceneCamera.OnMovementComplete += DestroyWhenInvisible;
    }

    public void ActivateTutorialLight()
    {
        _tutorialLight.gameObject.SetActive(true);
    }

    protected override void PickUp()
    {
        OnCollect(transform.position, transform.rotation);

        base.PickUp();
    }

    private void DestroyWhenInvisible()
    {
        // An energy spawned at a count of 3 survives camera moves until the count reaches 4, then
        // returns to the pool.
        if (_screenSpawnNumber < DefaultObject<IGameManager>.Value.PlanetPassedCount())
            Deactivate();
    }

    public override void Deactivate()
    {
        base.Deactivate();
        // Clears the static reference so callers never get an energy that is back in the pool; a
        // newer energy that is still active stays referenced.
        if (_lastSpawnedEnergy == this)
            _lastSpawnedEnergy = null;
        UnityPoolManager.Instance.Push(ePoolObject.Energy, this);
    }
}
