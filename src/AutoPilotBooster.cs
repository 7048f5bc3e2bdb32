/*
 * Booster asset that flies the ship by itself for a set number of passed planets. Init takes input
 * away from the ship, attaches graphics, sets the time scale to 1.3 and subscribes to
 * planet-passed and ship-state events. Each OnUpdate, while the ship orbits with gravity, it
 * detaches the ship once its velocity points into a wedge around the newest planet. After the
 * configured planet count is reached, the next entry into gravity orbit calls Deactivate, which
 * restores time and input, destroys the graphics, reports to the owner's callback and
 * unsubscribes.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "GravityGlide/Boosters/AutoPilot", fileName = "AutoPilotBooster")]
public class AutoPilotBooster : BoosterBase
{
    public override eBooster Booster => eBooster.AutoPilot;
    
    [SerializeField]
    private GameObject _graphicsPrefab;
    
    [SerializeField,Range(1,10)]
    private int _planetsCount;

    private int _currPlanetsCount;
    private Ship _target;
    private Rigidbody2D _targetRigidBody;

    private GameObject _graphics;

    private bool _canDeactivate;

    private event System.Action<BoosterBase> _onDeactivate = (BoosterBase b) => { };

    public override void Init(System.Action<BoosterBase> onDeactivate)
    {
        _target = DefaultObject<Ship>.Value;
        _targetRigidBody = _target.GetComponent<Rigidbody2D>();
        _currPlanetsCount = 0;
        _target.DisableInput();
        _graphics = Instantiate(_graphicsPrefab, _target.transform);
        _canDeactivate = false;
        _onDeactivate += onDeactivate;

        Time.timeScale = 1.3f;

        DefaultObject<IGameManager>.Value.OnPlanetPassed += PlanetPassed;
        Ship.OnChangeState += TryDeactivate;
    }

    private void PlanetPassed(int count)
    {
        _currPlanetsCount++;
        // Equality means the flag is set when the count is first reached; later passes leave it
        // true.
        if (_currPlanetsCount == _planetsCount)
            _canDeactivate = true;
    }

    public override void OnUpdate(float deltaTime)
    {
        UpdateAutoPilot();
    }

    private void UpdateAutoPilot()
    {
        if (_target == null)
            return;

        if (_target.ShipState == eShipState.InOrbitWithGravity)
        {
            TryMoveToTheNextPlanet();
        }
    }

    private void TryMoveToTheNextPlanet()
    {
        var nextPlanet = DefaultObject<IGameSceneConfig>.Value.GetLastGalaxyBody();

        // Half-width of the wedge in degrees: orbit radius over distance, an arc ratio converted
        // from radians. For CenterOrbit 2 at distance 10 it is 0.2 rad, about 11.5 degrees.
        float angle = 57.29578f * (nextPlanet.CenterOrbit / Vector2.Distance(_target.transform.position, nextPlanet.transform.position));
        
        var dir1 = (nextPlanet.transform.position.ToVector2() - _target.transform.position.ToVector2()).Rotate(angle);
        var dir2 = (nextPlanet.transform.position.ToVector2() - _target.transform.position.ToVector2()).Rotate(-angle);
        var signedAngle1 = Vector2.SignedAngle(_targetRigidBody.velocity, dir1);
        var signedAngle2 = Vector2.SignedAngle(_targetRigidBody.velocity, dir2);

        // The ship leaves its orbit when its velocity has a positive signed angle to one rotated
        // direction and a negative one to the other, which selects headings lying between the two.
        if (signedAngle1 > 0 && signedAngle2 < 0f)
        {
            _target.DetachFromPlanetWithSound();
        }
    }

    private void TryDeactivate(eShipState state)
    {
        if (_canDeactivate&& state == eShipState.InOrbitWithGravity)
            Deactivate();
    }

    public override void Deactivate()
    {
        Time.timeScale = 1f;
        if (_target)
            _target.EnableInput();

        if (_graphics)
            Destroy(_graphics);

        _onDeactivate(this);
        // Resetting the event drops the owner's callback, so a later Deactivate call, such as from
        // RemoveAll, reports nothing again.
        _onDeactivate = (BoosterBase b) => { };

        DefaultObject<IGameManager>.Value.OnPlanetPassed -= PlanetPassed;
        Ship.OnChangeState -= TryDeactivate;
    }
}
