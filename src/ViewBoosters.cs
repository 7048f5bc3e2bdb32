/*
 * Pooled pickup that grants the booster asset it holds, collected only while the ship flies free
 * between planets. On pickup a copy of the asset goes to BoostersController, which ignores it if
 * that kind is already running. It returns to the pool, keyed by its booster kind, on game close
 * or when a camera move completes after a planet has been passed since it spawned.
 */
using UnityEngine;

public class ViewBoosters : PickUpBase
{
    [SerializeField]
    private BoosterBase _booster;

    protected override void OnDisable()
    {
        base.OnDisable();
        // Init subscribes on every reuse, so the handlers are dropped here to keep one of each.
        DefaultObject<IGameManager>.Value.OnGameClose -= Deactivate;
        GameSceneCamera.OnMovementComplete -= DestroyWhenInvisible;
    }

    private int _screenSpawnNumber;

    public void Init(Vector3 pos, Quaternion rotation, Transform parent)
    {
        transform.position = pos;
        transform.rotation = rotation;

        transform.SetParent(parent);

        _screenSpawnNumber = DefaultObject<IGameManager>.Value.PlanetPassedCount();

        DefaultObject<IGameManager>.Value.OnGameClose += Deactivate;
        GameSceneCamera.OnMovementComplete += DestroyWhenInvisible;
    }

    private BoosterBase GetBooster()
    {
        // A fresh copy for each pickup, because the controller destroys the booster when it ends
        // while the asset itself has to remain.
        return Instantiate(_booster);
    }

    public override void OnTriggerEnter2D(Collider2D other)
    {
        if (DefaultObject<Ship>.Value && DefaultObject<Ship>.Value.ShipState == eShipState.OutOrbit)
        {
            base.OnTriggerEnter2D(other);
        }
    }

    protected override void PickUp()
    {
        BoostersController.Add(GetBooster());
        base.PickUp();
    }

    private void DestroyWhenInvisible()
    {
        if (_screenSpawnNumber < DefaultObject<IGameManager>.Value.PlanetPassedCount())
            Deactivate();
    }

    public override void Deactivate()
    {
        base.Deactivate();
        UnityPoolManager.Instance.Push(_booster.Booster, this);
    }
}
