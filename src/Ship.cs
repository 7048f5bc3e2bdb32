/*
 * Drives the player ship: it circles a planet on a DistanceJoint2D, launches on input at a cost of
 * one fuel unit, and is caught by the trigger of the next planet it reaches. ShipState decides
 * what each Update and FixedUpdate does, such as shrinking the joint toward the planet, reading
 * launch input, raising the speed boost in free flight or checking for leaving the view. Fuel and
 * state changes go out through static events. Hits from asteroids, killer surfaces and satellites
 * spawn a pilot and destroy the ship. Init relies on Awake having already cached the rigidbody and
 * the joint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

// Car - Ship
public class Ship : MonoBehaviour
{
  // Static
  public static event Action<int> OnIncreaseFuel = (int f) => { };
  public static event Action<int, int> OnDecreaseFuel = (int f, int fm) => { };
  public static event Action<eShipState> OnChangeState = (eShipState s) => { };
  /// <summary>
  /// Static, so the planet last left is shared by all Ship instances and outlives a destroyed ship.
  /// </summary>
  static GalaxyBodyBase _prevGalaxyBody = null;

  // Fields
  [SerializeField]
  private Transform _shadow = null;
  [SerializeField]
  private Pilot _pilot = null;
  [SerializeField]
  private Transform _trajectory = null;

  [Header("Config Game")]
  [Range(1.0f, 5f)]
  [SerializeField]
  private float _startSpeed = 4f;
  [Range(1.0f, 7f)]
  [SerializeField]
  private float _maxSpeed = 4.5f;
  [Range(1, 20)]
  [SerializeField]
  private float _angleShift = 10f;
  [Range(1, 10)]
  [SerializeField]
  private int _fuelMax = 6;
  [Range(0.1f, 1f)]
  [SerializeField]
  private float _shadowOffsetMax = 0.2f;
  [SerializeField]
  [Range(0, 45)]
  private float _angleHelp = 10f;

  [Header("SFX")]
  [SerializeField]
  private AudioClip _tapClip = null;
  [SerializeField]
  private AudioClip _outOfFuelClip = null;
  [SerializeField]
  private AudioClip _deathClip = null;

  public UnityEngine.Object explosion;

  public ParticleSystem _outOfFuel_FX;
  public ParticleSystem _firePassive_FX;
  public ParticleSystem _fireActive_FX;
  public ParticleSystem _trail_FX;

  // Private Fields
  private Rigidbody2D _rigidBody = null;
  private float _speed = 4f;
  private float _speedStep = 0.1f;
  /// <summary>
  /// Multiplies the speed; it rises by _speedBoostDelta each Update in free flight, up to
  /// _speedBoostMax, and drops back to _speedBoostMin in orbit.
  /// </summary>
  private float _speedBoost = 1f;
  private float _speedBoostDelta = 0.05f;
  private float _speedBoostMin = 1f;
  private float _speedBoostMax = 1.5f;
  private bool _clockwiseDir = true;
  private int _fuel = 5;
  /// <summary>
  /// With 4, the first four asteroid hits are absorbed and the fifth destroys the ship; Init
  /// restores the count.
  /// </summary>
  private int _asteroidsCountMax = 4;
  private int _asteroidsCountCurr = 0;
  private GalaxyBodyBase _currGalaxyBody = null;
  private bool _isInputEnable = true;
  private DistanceJoint2D _distJoint = null;
  private eShipState _shipState = eShipState.InOrbit;
  /// <summary>
  /// Once DestroyShip has run, later trigger callbacks return early.
  /// </summary>
  private bool _isDestroying = false;

  public eShipState ShipState
  {
    get
    {
      return _shipState;
    }

    // Only writes through this setter raise OnChangeState; Init sets the field directly, so its
    // reset raises no event.
    private set
    {
      _shipState = value;
      OnChangeState(value);
    }
  }

  // Public Properties
  public GalaxyBodyBase GetCurrentGalaxyBody() {
    return _currGalaxyBody;
  }

  public Vector2 GetVelocity() {
    return _rigidBody.velocity;
  }

  public bool ClockwiseDir {
    get { return _clockwiseDir; }
  }

  // Methods
  public void Init(GalaxyBodyBase galaxyBody, bool createNewPlanet, bool activateShip)
  {
    gameObject.SetActive(activateShip);

    _currGalaxyBody = galaxyBody;
    _shipState = eShipState.InOrbit;
    _asteroidsCountCurr = _asteroidsCountMax;

    // Example: start 4 and max 4.5 give a step of about 0.071, so seven planet passes take the
    // speed from start to max.
    _speedStep = (_maxSpeed - _startSpeed)/7;
    SetDefaultSpeed();

    // With gravity the ship starts at 90% of the gravity radius, otherwise at CenterOrbit, along
    // the planet's up vector rotated by -90.
    if (galaxyBody.Gravity > 0f)
      transform.position = (Vector2)galaxyBody.transform.position - (galaxyBody.transform.up.ToVector2().Rotate(-90).normalized * galaxyBody.GravityRadius * 0.9f);
    else
      transform.position = (Vector2)galaxyBody.transform.position - (galaxyBody.transform.up.ToVector2().Rotate(-90).normalized * galaxyBody.CenterOrbit);

    transform.rotation = Quaternion.LookRotation(-Vector3.forward, -galaxyBody.transform.up);
    // The velocity runs along the planet's negative up, at right angles to that start offset.
    _rigidBody.velocity = (-galaxyBody.transform.up.ToVector2().normalized) * _speed;

    // Adding the maximum fills the tank, because IncreaseFuel clamps at _fuelMax.
    IncreaseFuel(_fuelMax);
    // After the placement above, the ship's up is at right angles to the direction of the planet,
    // so the dot test passes and the ship starts in InOrbitWithGravity.
    CheckConnectionToPlanet(false);
    _distJoint.connectedAnchor = galaxyBody.transform.position;
    _distJoint.enabled = true;

    if(createNewPlanet)
      DefaultObject<IGameSceneConfig>.Value.CreateNewGalaxyBodyState(true);
  }

  // Mono
  private void Awake()
  {
    _rigidBody = GetComponent<Rigidbody2D>();
    _distJoint = GetComponent<DistanceJoint2D>();
    DefaultObject<Ship>.Value = this;

    DefaultObject<IGameManager>.Value.OnPlanetPassed += IncreaseSpeed;
    Energy.OnCollect += CollectEnergy;
  }

  private void OnEnable()
  {
    // Re-enabling resets both the base speed and the boost, so speed gained from passed planets is
    // lost.
    SetDefaultSpeed();    
    SpeedBootsToDefault();
  }

  private void OnDestroy()
  {
    DefaultObject<IGameManager>.Value.OnPlanetPassed -= IncreaseSpeed;
    Energy.OnCollect -= CollectEnergy;
  }

  void FixedUpdate()
  {
    // Speed is rebuilt every physics step and the direction kept: speed 4, boost 1 and a 0.02 s
    // step give 4 * 0.02 * 200 = 16.
    _rigidBody.velocity = _rigidBody.velocity.normalized * _speed * _speedBoost * Time.deltaTime * 200;

    switch (ShipState)
    {
      case eShipState.InOrbit:
        break;
      case eShipState.InOrbitWithGravity:
        // Shrinking the joint pulls the ship inward each step, three times as fast once fuel is
        // empty.
        if (_fuel > 0)
          _distJoint.distance -= _currGalaxyBody.Gravity * Time.deltaTime;
        else _distJoint.distance -= 3 * _currGalaxyBody.Gravity * Time.deltaTime;
        break;
      case eShipState.OutOrbit:
        // In free flight the ship's up follows its velocity, and each step checks whether it has
        // left the view.
        transform.up = _rigidBody.velocity;
        CheckOutOfScreen();
        break;
    }

    _shadow.localPosition = new Vector2(-_rigidBody.velocity.normalized.x * _shadowOffsetMax,
                                        -_rigidBody.velocity.normalized.y * _shadowOffsetMax);
  }

  private void CheckOutOfScreen() {
    _gameCameraViewport = DefaultObject<IGameSceneConfig>.Value.GameCamera.WorldToViewportPoint(transform.position);

    // Viewport coordinates run 0 to 1 on screen, so any value outside that range means the ship
    // has left the camera view.
    // Handled once a flight: a field placed again every step would stay ahead of a ship that the
    // follow camera never brings back on screen.
    if (!_isOutOfScreen && ((_gameCameraViewport.x < 0 || _gameCameraViewport.x > 1)
    || (_gameCameraViewport.y < 0 || _gameCameraViewport.y > 1)))
    {
      _isOutOfScreen = true;
      // During a galaxy transition, leaving the view ends the game at once; otherwise the flame
      // burns out, an asteroid field is placed at the ship's position and heading, and the camera
      // focuses on the ship.
      if (GalaxyController.IsTransition) 
      {
        SetGameEnd();
        DestroyShip();
      } 
      else {
        StartCoroutine(DeathRoutine());
        SpawnAsteroidField();
        DefaultObject<GameSceneCamera>.Value.FocusOn(transform, true, 3);
      }
    }
  }

  /// <summary>
  /// Cuts the active flame's start size by a tenth of its first value every 0.1 s, ten times, so it
  /// reaches zero after about a second, then switches to the out-of-fuel effect.
  /// </summary>
  IEnumerator DeathRoutine() {  
    var stepsLeft = 10;

    var module = _fireActive_FX.main;
    var sizeStep = module.startSize.constant / 10f;

    while(stepsLeft > 0) {
      stepsLeft--;
      module.startSize = module.startSize.constant - sizeStep;
      yield return new WaitForSeconds(0.1f);
    }

    _fireActive_FX.Stop();
    _trail_FX.Stop();
    _outOfFuel_FX.Play();
  }

  void Update()
  {
    switch (ShipState)
    {
      case eShipState.OutOrbit:
        IncreaseSpeedBoost();
        break;
      case eShipState.InOrbit:
        // In InOrbit the ship waits until its heading is tangent to the planet, when
        // CheckConnectionToPlanet moves it into gravity orbit.
        if (_currGalaxyBody != null)
        {
          CheckConnectionToPlanet(true);
          _currGalaxyBody.TryLightHelpZone(transform.position);
        }

        DecreaseSpeedBoost();
        break;
      case eShipState.InOrbitWithGravity:
        _currGalaxyBody.TryLightHelpZone(transform.position);
        // Launch input is read only in gravity orbit, and DisableInput can block it.
        if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space))
        {
          if (_isInputEnable)
            ToTheNextPlanet();
        }

        SpeedBootsToDefault();
        break;
    }
    LookRotation();    
  }

  /// <summary>
  /// Turn the ship in the direction of its movement
  /// </summary>
  private void LookRotation()
  {
    transform.rotation = Quaternion.LookRotation(-Vector3.forward, _rigidBody.velocity.ToXYVector3(0f).normalized);
  }

  /// <summary>
  /// Calls when we passing each planet
  /// </summary>
  /// <param name="planetsCount">Planets count</param>
  private void IncreaseSpeed(int planetsCount)
  { 
    _speed = Mathf.Clamp(_speed + _speedStep, _startSpeed, _maxSpeed);
  }

  private void SetDefaultSpeed()
  {
    _speed = _startSpeed;
  }

  private void IncreaseSpeedBoost()
  {
    _speedBoost = Mathf.Clamp(_speedBoost + _speedBoostDelta, _speedBoostMin, _speedBoostMax);
  }

  private void DecreaseSpeedBoost()
  {
    _speedBoost = Mathf.Clamp(_speedBoost - _speedBoostDelta, _speedBoostMin, _speedBoostMax);
  }

  private void SpeedBootsToDefault()
  {
    _speedBoost = _speedBoostMin;
  }

  private void CollectEnergy(Vector2 pos, Quaternion rotation)
  {
    IncreaseFuel(_fuelMax);
  }

  /// <summary>
  /// Increase fuel count by [value]
  /// </summary>
  private void IncreaseFuel(int value) {
    // Clamped to the range 0 to _fuelMax, so adding more than fits just fills the tank; the event
    // receives the new total.
    _fuel = Mathf.Clamp(_fuel + value, 0, _fuelMax);
    OnIncreaseFuel(_fuel);
  }

  /// <summary>
  /// Decrease fuel count by [value]
  /// </summary>
  /// <returns>If false we can't decrease fuel by this value</returns>
  private bool DecreaseFuel(int value) {
    // The fuel stays unchanged when the cost is more than what is left: 0 fuel with a cost of 1
    // returns false, which stops the launch in ToTheNextPlanet.
    if (_fuel - value < 0)
      return false;

    _fuel = Mathf.Clamp(_fuel - value, 0, _fuelMax);
    OnDecreaseFuel(_fuel, _fuelMax);
    return true;
  }
  /// <summary>
  /// Ship left the current planet
  /// </summary>
  public void ToTheNextPlanet()
  {
    if (!DecreaseFuel(1))
      return;

    DetachFromPlanetWithSound();
  }

  public void DetachFromPlanetWithSound()
  {
    AudioController.PlaySound(_tapClip, 0.05f);
    DetachFromPlanet();
  }

  public void DetachFromPlanet()
  {
    ShipState = eShipState.OutOrbit;
    // Cleared so that CheckOutOfScreen can act once in this new flight; CheckForShipHelp must run
    // before _currGalaxyBody is cleared, since it leaves that planet out.
    _isOutOfScreen = false;
    CheckForShipHelp();
    _distJoint.enabled = false;

    _prevGalaxyBody = _currGalaxyBody;
    _currGalaxyBody = null;

    _firePassive_FX.Stop();
    _fireActive_FX.Play();
  }

  /// <summary>
  /// Smells in helping the ship go to the planet
  /// </summary>
  private void CheckForShipHelp()
  {       
    // Find planets around
    List<GalaxyBodyBase> planets = new List<GalaxyBodyBase>(DefaultObject<IGameSceneConfig>.Value.GalaxyBodies);
    // The planet being left is removed so the nudge never aims back at it.
    planets.Remove(_currGalaxyBody);

    // Smells for ship if he will go to the planet
    for (int index = 0; index < planets.Count; index++)
    {     
      // Approximate angle, in degrees, that the gravity radius spans as seen from the ship: radius
      // 2 at distance 10 gives 0.2 rad, about 11.5 degrees.
      var angle = Mathf.Rad2Deg * (planets[index].GravityRadius / Vector2.Distance(transform.position, planets[index].transform.position));

      var dir1 = (planets[index].transform.position - transform.position).Rotate(angle);
      var dir2 = (planets[index].transform.position - transform.position).Rotate(-angle);

      var signedAngle1 = Vector2.SignedAngle(_rigidBody.velocity, dir1);
      var signedAngle2 = Vector2.SignedAngle(_rigidBody.velocity, dir2);

      // A velocity that already lies between the two edge directions of any planet is on course
      // and is left alone.
      if (signedAngle1 > 0 && signedAngle2 < 0)
      {
        return;
      }
    }

    for (int index = 0; index < planets.Count; index++)
    {
      var angle = Mathf.Rad2Deg * (planets[index].GravityRadius / Vector2.Distance(transform.position, planets[index].transform.position));

      var dir1 = (planets[index].transform.position - transform.position).Rotate(angle);
      var dir2 = (planets[index].transform.position - transform.position).Rotate(-angle);

      var signedAngle1 = Vector2.SignedAngle(_rigidBody.velocity, dir1);
      var signedAngle2 = Vector2.SignedAngle(_rigidBody.velocity, dir2);

      // Otherwise the first planet with an edge within _angleHelp degrees of the heading gets the
      // velocity turned onto that edge, such as an edge 6 degrees away with _angleHelp at 10.
      if (signedAngle1 < 0 && signedAngle1 > -_angleHelp)
      {
        _rigidBody.velocity = _rigidBody.velocity.Rotate(signedAngle1);
        return;
      }

      if (signedAngle2 > 0 && signedAngle2 < _angleHelp)
      {
        _rigidBody.velocity = _rigidBody.velocity.Rotate(signedAngle2);
        return;
      }
    }
  }

  private void CheckConnectionToPlanet(bool spawnPlanet)
  {
    // Vector to planet
    var dir = (Vector2)(_currGalaxyBody.transform.position - transform.position);
    dir.Normalize();

    // Check dot between dir of ship and dir to planet
    var dot = Vector2.Dot(dir, transform.up);
    // An absolute dot below 0.25 means the ship's up is within about 14.5 degrees of a right angle
    // to the planet, so it is moving around the planet rather than toward it.
    if (Mathf.Abs(dot) < 0.25f)
    {
      ShipState = eShipState.InOrbitWithGravity;

      _fireActive_FX.Stop();
      // Effects follow the fuel: with an empty tank the ship shows the out-of-fuel effect, stops
      // the trail and plays the warning sound.
      if (_fuel > 0) {
        _outOfFuel_FX.Stop();
        _firePassive_FX.Play();
        _trail_FX.Play();
      }
      else {
        _firePassive_FX.Stop();
        _outOfFuel_FX.Play();
        _trail_FX.Stop();
        AudioController.PlaySound(_outOfFuelClip, 0.05f);
      }

      _distJoint.enabled = true;
      _distJoint.connectedAnchor = _currGalaxyBody.transform.position;
    }
  }


  public void SpawnAsteroidField()
  {
    AsteroidField.Enable(transform.position, transform.up);
  }

  public void EnableInput()
  {
    _isInputEnable = true;
  }

  public void DisableInput()
  {
    _isInputEnable = false;
  }

  public void DestroyShip()
  {
    _isDestroying = true;
    AudioController.PlaySound(_deathClip, 0.05f);
    // _isDestroying is set first because Destroy takes effect only at the end of the frame, and
    // triggers that arrive in the meantime must be ignored.
    Destroy(gameObject);
  }

  Vector3 _gameCameraViewport;
  bool _isOutOfScreen;

  private void SetGameEnd()
  {
    DefaultObject<IGameManager>.Value.GameEnd();
  }

  void OnTriggerEnter2D(Collider2D other)
  {
    if (_isDestroying)
      return;

    // A planet trigger catches the ship only in free flight and only when it is not the planet
    // just left.
    if (other.gameObject.tag == "Planet" && _currGalaxyBody == null && _prevGalaxyBody.gameObject != other.gameObject && ShipState == eShipState.OutOrbit)
    {
      _currGalaxyBody = other.gameObject.GetComponent<GalaxyBodyBase>();

      // The body radius plus _angleShift widen the capture window: radius 1 at distance 5 gives
      // about 11.5 degrees, and adding 10 puts the edges at ±21.5.
      var angle = Mathf.Rad2Deg * (_currGalaxyBody.BodyRadius / Vector2.Distance(transform.position, _currGalaxyBody.transform.position));

      var dir1 = (_currGalaxyBody.transform.position - transform.position).Rotate(_angleShift + angle);
      var dir2 = (_currGalaxyBody.transform.position - transform.position).Rotate(-_angleShift - angle);

      //Correcting the angle if the ship flew into a delta planet
      var signedAngle1 = Vector2.SignedAngle(_rigidBody.velocity, dir1);
      var signedAngle2 = Vector2.SignedAngle(_rigidBody.velocity, dir2);

      // A heading inside the window is snapped to the nearer edge, which also sets the orbit
      // direction; outside the window the sign of signedAngle1 decides it.
      if (signedAngle1 > 0 && signedAngle2 < 0)
      {
        if (Mathf.Abs(signedAngle1) < Mathf.Abs(signedAngle2))
        {
          _rigidBody.velocity = _rigidBody.velocity.Rotate(signedAngle1);
          _clockwiseDir = true;
        }
        else
        {
          _rigidBody.velocity = _rigidBody.velocity.Rotate(signedAngle2);
          _clockwiseDir = false;
        }
      } else
        _clockwiseDir = signedAngle1 < 0f;

      ShipState = eShipState.InOrbit;

      if(_currGalaxyBody != _prevGalaxyBody)
        DefaultObject<IGameManager>.Value.PlanetPassed();
    }

    if (other.gameObject.tag == "Asteroid") {
      if (_asteroidsCountCurr <= 0) {
        Instantiate(_pilot, transform.position, Quaternion.identity)
          .Init(transform.position, -transform.up * DefaultObject<GameSceneCamera>.Value.GetWidth() / 3);
        DestroyShip();
      } else _asteroidsCountCurr--;  
    }

    // While the AutoPilot booster is active, killer surfaces and satellites are ignored, but
    // asteroids still count.
    if(BoostersController.Contains(eBooster.AutoPilot))
      return;

    if (other.gameObject.tag == "KillerSurface")
    {
      DestroyShip();
      // The pilot is parented to the surface's parent and given the current planet, and the camera
      // then focuses on that planet.
      Instantiate(_pilot, transform.position, Quaternion.identity, other.transform.parent)
        .Init(transform.position,  _currGalaxyBody);
      DefaultObject<GameSceneCamera>.Value.FocusOn(_currGalaxyBody.transform, false, 4);
      Instantiate(explosion, transform.position, Quaternion.identity);
      
    } 

    if (other.gameObject.tag == "Satellite")
    {
      var pilot = Instantiate(_pilot, transform.position, Quaternion.identity)
        .Init(transform.position, -transform.up * DefaultObject<GameSceneCamera>.Value.GetWidth() / 3);
      Instantiate(explosion, transform.position, Quaternion.identity);
      DefaultObject<GameSceneCamera>.Value.FocusOn(pilot.transform, false, 4);
      DestroyShip();
    }
  }

  /// <summary>
  /// We entered the exit trigger of the planet gravitational field
  /// </summary>
  void OnTriggerExit2D(Collider2D other)
  {
    // Leaving a planet's trigger in gravity orbit detaches the ship without the tap sound or any
    // fuel cost.
    if (other.gameObject.tag == "Planet") {
      if(_currGalaxyBody != null && ShipState == eShipState.InOrbitWithGravity)
        DetachFromPlanet();
    }
  }
}
