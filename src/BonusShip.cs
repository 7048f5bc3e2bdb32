/*
 * AI ship that hops between planets by itself and can be collected by the player. Init places it
 * near a planet and sends it sideways. On touching a planet trigger it steers toward the orbit
 * edge and waits until it flies nearly tangentially; then a distance joint to the planet's centre
 * pulls it inward every physics step. While orbiting it counts the angle swept, dropping stars for
 * its first two turns and leaving after five turns or when the player's ship is on the same
 * planet. Out of orbit a 10-second timer destroys it, as do the planet hiding and a player
 * trigger, the latter after a sound and the static collected event.
 */
using UnityEngine;

public class BonusShip : MonoBehaviour
{
    [SerializeField]
    private Transform _shadow;

    [Range(0.1f, 1f)]
    [SerializeField]
    private float _shadowOffsetMax = 0.2f;

    [SerializeField]
    private AudioClip _deathClip;

    private Rigidbody2D _rigidBody;

    /// <summary>
    /// Static, so the flight target chosen by one bonus ship is shared by every bonus ship.
    /// </summary>
    private static GalaxyBodyBase _nextGalaxyBody = null;

    /// <summary>
    /// Static and shared by all bonus ships; set when a ship detaches.
    /// </summary>
    private static GalaxyBodyBase _prevGalaxyBody = null;

    private GalaxyBodyBase _currGalaxyBody;

    private DistanceJoint2D _distJoint;

    /// <summary>
    /// Degrees swept around the current planet since the joint was enabled; 360 is one full turn.
    /// </summary>
    private float _rotateAroundAngle;

    private Vector3 _prevDirToPlanet;

    private float _spawnStarTimer;
    private float _spawnStarInterval = 0.4f;

    /// <summary>
    /// Seconds a ship may fly free before it is destroyed; _currTimer counts down from it and is
    /// reset on each detach.
    /// </summary>
    private float _timerOutOrbit = 10f;
    private float _currTimer = 10f;

    private float _speed = 5f;

    private bool _needToRunAway;
    private eShipState _shipState;

    public static event System.Action<Vector2> OnBonusShipCollected = (Vector2 pos) => { };

    public eShipState ShipState { get { return _shipState; } private set { _shipState = value; } }

    private void Awake()
    {
        _rigidBody = GetComponent<Rigidbody2D>();
        _distJoint = GetComponent<DistanceJoint2D>();
    }

    private void Start()
    {
        DefaultObject<IGameManager>.Value.OnPlanetPassed += PlanetPassed;
    }

    private void OnDestroy()
    {
        DefaultObject<IGameManager>.Value.OnPlanetPassed -= PlanetPassed;


        if (_currGalaxyBody)
        {
            _currGalaxyBody.OnBodyHide -= DestroyShip;
        }
    }

    public BonusShip Init(GalaxyBodyBase galaxyBody,int dirHorizontal, int dirVertical, float cameraOffset)
    {
        _shipState = eShipState.OutOrbit;

        _rotateAroundAngle = 0f;
        transform.position = galaxyBody.transform.position;
        transform.position = transform.position + dirHorizontal * galaxyBody.transform.right * cameraOffset;
        // The start point is 0.85 of the gravity radius above or below the planet, shifted
        // sideways by the camera offset along the planet's right axis.
        transform.position = transform.position + dirVertical * galaxyBody.transform.up * galaxyBody.GravityRadius * 0.85f;

        transform.rotation = Quaternion.Euler(-dirHorizontal * galaxyBody.transform.right);
        
        // Velocity points against the sideways shift, so a ship placed to the right flies left,
        // back across the planet.
        _rigidBody.velocity = -dirHorizontal * galaxyBody.transform.right.ToVector2().normalized * _speed;
         
        _distJoint.enabled = false;

        return this;
    }

    private void FixedUpdate()
    {
        // Speed is reset every step. Inside FixedUpdate, deltaTime is the fixed step, so a 0.02 s
        // step gives 5 x 0.02 x 200 = 20 units per second, whatever the joint or collisions did.
        _rigidBody.velocity = _rigidBody.velocity.normalized * _speed * Time.deltaTime * 200;

        switch (ShipState)
        {
            case eShipState.InOrbitWithGravity:
                // The joint length shrinks by the planet's gravity each step and is clamped
                // between the orbit radius and the gravity radius, so the ship spirals in and then
                // circles at CenterOrbit.
                _distJoint.distance -= _currGalaxyBody.Gravity * Time.deltaTime;
                _distJoint.distance = Mathf.Clamp(_distJoint.distance, _currGalaxyBody.CenterOrbit, _currGalaxyBody.GravityRadius);
                break;
            case eShipState.OutOrbit:
                transform.up = _rigidBody.velocity * 1.2f;
                break;
        }

        // The shadow sits opposite the direction of travel, _shadowOffsetMax away.
        _shadow.localPosition = new Vector2(-_rigidBody.velocity.normalized.x * _shadowOffsetMax, -_rigidBody.velocity.normalized.y * _shadowOffsetMax);
    }

    private void Update()
    {
        switch (ShipState)
        {
            case eShipState.InOrbit:
                if (_currGalaxyBody != null)
                {
                    CheckConnectionToPlanet();
                }
                    break;
            case eShipState.InOrbitWithGravity:
                CalculateRotateAround();
                if (_needToRunAway)
                {
                    TryGoToTheNextPlanet();
                }
                break;
            case eShipState.OutOrbit:
                LiveTimerOutOrbit();
                break;
        }

        LookRotation();
    }

    private void LookRotation()
    {
        // Turns the ship about the view axis so that its up points along its velocity.
        transform.rotation = Quaternion.LookRotation(-Vector3.forward, _rigidBody.velocity.ToXYVector3(0f).normalized);
    }

    private void LiveTimerOutOrbit()
    {
        _currTimer -= Time.deltaTime;
        if(_currTimer <= 0f)
        {
            DestroyShip();
        }
    }

    private void TrySpawnStar()
    {
        _spawnStarTimer += Time.deltaTime;
        if(_spawnStarTimer >= _spawnStarInterval)
        {
            _spawnStarTimer = 0f;
            _currGalaxyBody.SpawnDefaultStar(transform.position);
        }
    }

    private void CalculateRotateAround()
    {
        // Adds the angle between the previous and current directions to the planet, giving the
        // total angle swept.
        _rotateAroundAngle += Vector3.Angle(_prevDirToPlanet, _currGalaxyBody.transform.position - transform.position);
        _prevDirToPlanet = _currGalaxyBody.transform.position - transform.position;
        
        // Under two full turns (720 degrees) the ship drops stars; beyond five (1800 degrees) it
        // asks to leave; in between it only orbits.
        if(_rotateAroundAngle / 360f < 2f)
        {
            TrySpawnStar();
        }

        if (_rotateAroundAngle / 360f > 5f)
        {
            NeedRunAway();
        }
    }

    private void CheckConnectionToPlanet()
    {
        var dirToPlanet = (Vector2)(_currGalaxyBody.transform.position - transform.position);
        dirToPlanet.Normalize();

        var dot = Vector2.Dot(dirToPlanet, transform.up);
        // An absolute dot below 0.25 means the heading is between about 75.5 and 104.5 degrees
        // from the planet direction, so the joint attaches while the ship moves nearly
        // tangentially.
        if (Mathf.Abs(dot) < 0.25f )
        {
            ShipState = eShipState.InOrbitWithGravity;
            _rotateAroundAngle = 0f;
            // Reset so the swept angle counts from the moment of attachment.
            _prevDirToPlanet = _currGalaxyBody.transform.position - transform.position;
            _distJoint.enabled = true;
            // With no connected body the anchor is a world point, so the planet's current centre
            // is copied.
            _distJoint.connectedAnchor = _currGalaxyBody.transform.position;
        }       
    }

    private void PlanetPassed(int count)
    {
        CheckShipPlanet();
    }

    private void CheckShipPlanet()
    {
        // Leaves a planet that the player's ship is on; this runs on every planet passed and on
        // capture.
        if (_currGalaxyBody == DefaultObject<Ship>.Value.GetCurrentGalaxyBody())
        {
             NeedRunAway();
        }
    }

    private void NeedRunAway()
    {
        _needToRunAway = true;
        // The target is read when leaving is requested, not when the ship actually detaches.
        _nextGalaxyBody = DefaultObject<IGameSceneConfig>.Value.GetLastGalaxyBody();
    }

    private void TryGoToTheNextPlanet()
    {
        // At the newest planet there is no next one to aim at, so the ship leaves on its current
        // course and is destroyed 5 s later.
        if (_currGalaxyBody == DefaultObject<IGameSceneConfig>.Value.GetLastGalaxyBody())
        {
            DetachFromPlanet();
            Invoke(nameof(DestroyShip), 5f);
            return;
        }

        // Same radians-to-degrees wedge as at capture, but sized by 0.85 of the target's gravity
        // radius, the factor Init uses for the start height.
        float angle = 57.29578f * (_nextGalaxyBody.GravityRadius * 0.85f / Vector2.Distance(this.transform.position, _nextGalaxyBody.transform.position));

        var dir1 = (_nextGalaxyBody.transform.position.ToVector2() - this.transform.position.ToVector2()).Rotate(angle);
        var dir2 = (_nextGalaxyBody.transform.position.ToVector2() - this.transform.position.ToVector2()).Rotate(-angle);
        var signedAngle1 = Vector2.SignedAngle(this._rigidBody.velocity, dir1);
        var signedAngle2 = Vector2.SignedAngle(this._rigidBody.velocity, dir2);

        // Detaches when the velocity lies between the two rotated directions toward the target.
        if (signedAngle1 > 0 && signedAngle2 < 0f)
        {
            DetachFromPlanet();
        }
    }

    private void DetachFromPlanet()
    {
        ShipState = eShipState.OutOrbit;
        _currGalaxyBody.OnBodyHide -= DestroyShip;
        // Restarts the free-flight countdown, so the ship has 10 s to reach another planet.
        _currTimer = _timerOutOrbit;
        _distJoint.enabled = false;
        _prevGalaxyBody = _currGalaxyBody;
        _currGalaxyBody = null;
        _needToRunAway = false;
    }

    private void CollectBonusShip()
    {
        AudioController.PlaySound(_deathClip, 0.05f);
        OnBonusShipCollected(transform.position);
    }

    private void DestroyShip()
    {
        Destroy(gameObject);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Only a free-flying ship with no planet is captured, so an overlapping planet trigger
        // cannot switch it mid-orbit.
        if (other.gameObject.tag == "Planet" && _currGalaxyBody == null && ShipState == eShipState.OutOrbit)
        {
            _currGalaxyBody = other.gameObject.GetComponent<GalaxyBodyBase>();
            ShipState = eShipState.InOrbit;

            // Wedge half-angle around the orbit radius; for example, CenterOrbit 2 at distance 8
            // gives 0.25 rad, about 14.3 degrees.
            float angle = 57.29578f * (_currGalaxyBody.CenterOrbit / Vector2.Distance(this.transform.position, _currGalaxyBody.transform.position));

            var dir1 = (_currGalaxyBody.transform.position.ToVector2() - this.transform.position.ToVector2()).Rotate(angle);
            var dir2 = (_currGalaxyBody.transform.position.ToVector2() - this.transform.position.ToVector2()).Rotate(-angle);
            var signedAngle1 = Vector2.SignedAngle(this.transform.up, dir1);
            var signedAngle2 = Vector2.SignedAngle(this.transform.up, dir2);

            // A heading between the two directions is turned by the smaller of the two signed
            // angles, onto the nearer one.
            if (signedAngle1 > 0 && signedAngle2 < 0f)
            {
                if (Mathf.Abs(signedAngle1) < Mathf.Abs(signedAngle2))
                {
                    _rigidBody.velocity = _rigidBody.velocity.Rotate(signedAngle1);
                }
                else
                {
                    _rigidBody.velocity = _rigidBody.velocity.Rotate(signedAngle2);
                }
            }

            // Ties the ship's life to the planet; DetachFromPlanet and OnDestroy remove this
            // handler.
            _currGalaxyBody.OnBodyHide += DestroyShip;
            CheckShipPlanet();
        }

         // Checked apart from the planet case, so any object whose tag contains Player collects
         // the ship.
         if(other.tag.Contains("Player"))
        {
            CollectBonusShip();
            DestroyShip();
        }
    }
}
