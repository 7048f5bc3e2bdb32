/*
 * Runs a two-step guided tutorial until PlayerProfile.TutorialPassed is set. On game begin and on
 * each planet passed, TutorialStepsController picks a step from the count. For a step it sets a
 * target heading, draws a help zone, queues a spawn action in onSpawn and installs
 * OnUpdateTutorial as the per-frame onUpdate. Once the ship faces that heading, OnUpdateTutorial
 * freezes time and starts InputTimeshift, which restores input, runs the queued spawn and keeps
 * lighting the help zone while paused. A click or Space then removes the tutorial objects and
 * resumes time; step 2 marks the tutorial passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameTutorial : MonoBehaviour
{
    /// <summary>
    /// Pairs a spawned object with the planet count recorded for it, which CheckSpawnObjects
    /// compares against the current count.
    /// </summary>
    private struct RandomObject
    {
        public GameObject SpawnObject;
        public int ScreenSpawn;

        public RandomObject(GameObject spawnObject, int screenSpawn)
        {
            SpawnObject = spawnObject;
            ScreenSpawn = screenSpawn;
        }
    }

    [SerializeField]
    private Camera _camera;

    /// <summary>
    /// Read for LocalMovementComplete, so the tutorial only pauses once the camera has settled.
    /// </summary>
    private GameSceneCamera _gameCamera;

    /// <summary>
    /// Heading offset in degrees, applied to the ship-to-last-body direction in OnUpdateTutorial;
    /// step 1 uses the opposite sign of step 0.
    /// </summary>
    private float _targetAngle;
    private GameObject _tutorialObject;

    private Transform _shipGhost;
    private Transform _arrows;
    /// <summary>
    /// Static, so it is shared by every instance; while true, OnUpdateTutorial ignores the resume
    /// click during the pause.
    /// </summary>
    private static bool _blockInput = false;

    private List<RandomObject> _spawnObjects;

    /// <summary>
    /// Static per-frame hook run by Update; holds OnUpdateTutorial during a step and null
    /// otherwise.
    /// </summary>
    private static Action onUpdate;
    /// <summary>
    /// Static spawn action queued by a step; InputTimeshift runs it, and SpawnTutorialObject clears
    /// it so it runs once.
    /// </summary>
    private static Action onSpawn;

    private void Awake()
    {
        // Requires _camera to be assigned and to carry a GameSceneCamera.
        _gameCamera = _camera.GetComponent<GameSceneCamera>();
        _spawnObjects = new List<RandomObject>();
    }

    private void Start()
    {
        DefaultObject<IGameManager>.Value.OnPlanetPassed += PlanetPassed;
        DefaultObject<IGameManager>.Value.OnGameBegin += GameBegin;
        DefaultObject<IGameManager>.Value.OnGameClose += ClearSpawnObjects;

        GameSceneCamera.OnMovementComplete += CheckSpawnObjects;
    }

    private void Update()
    {
        onUpdate?.Invoke();
    }

    private void OnDestroy()
    {
        DefaultObject<IGameManager>.Value.OnPlanetPassed -= PlanetPassed;
        DefaultObject<IGameManager>.Value.OnGameBegin -= GameBegin;
        DefaultObject<IGameManager>.Value.OnGameClose -= ClearSpawnObjects;

        GameSceneCamera.OnMovementComplete -= CheckSpawnObjects;
        // Clears the static delegate, which would otherwise keep this destroyed instance's method
        // and run it from a later instance's Update.
        onUpdate = null;
    }

    private void PlanetPassed(int planetsPassed)
    {
        TutorialStepsController(planetsPassed);
    }

    private void CheckSpawnObjects()
    {
        // Destroys each recorded object whose count is two below the current count, e.g.
        // ScreenSpawn 3 is removed when the count reaches 5.
        _spawnObjects.ForEach(s =>
        {
            if (s.ScreenSpawn + 2 == DefaultObject<IGameManager>.Value.PlanetPassedCount())
            {
                Destroy(s.SpawnObject);
            }
        });
    }

    private void GameBegin()
    {
        // Clears earlier objects before restarting at step 0.
        ClearSpawnObjects();
        TutorialStepsController(0);
    }

    private void TutorialStepsController(int tutorialIndex)
    {
        if (!PlayerProfile.TutorialPassed)
        {
            // Set on every call until the tutorial is passed; an index above 2 matches no case, so
            // only this flag changes.
            PlayerProfile.FirstPlayed = true;

            // Equals 2 * CenterOrbit - BodyRadius; with CenterOrbit 5 and BodyRadius 2 it is 8.
            float fullOrbit = DefaultObject<IGameSceneConfig>.Value.GetLastGalaxyBody().CenterOrbit + (DefaultObject<IGameSceneConfig>.Value
                                  .GetLastGalaxyBody().CenterOrbit
                              - DefaultObject<IGameSceneConfig>.Value.GetLastGalaxyBody().BodyRadius);
            switch (tutorialIndex)
            {
                case 0:
                    // Treats fullOrbit over the ship's distance to the last body as an angle in
                    // radians; with fullOrbit 8 and distance 8 that is 1 rad, about 57.3 degrees.
                    _targetAngle = Mathf.Rad2Deg
                                   * (fullOrbit / Vector2.Distance(DefaultObject<Ship>.Value.transform.position,
                                             DefaultObject<IGameSceneConfig>.Value.GetLastGalaxyBody().transform
                                                 .position));

                    DefaultObject<IGameSceneConfig>.Value.GetFirstGalaxyBody().DestroyHelpZone();
                    DefaultObject<IGameSceneConfig>.Value.GetFirstGalaxyBody().DrawTutorialHelpZone(
                        DefaultObject<IGameSceneConfig>.Value.GetLastGalaxyBody().transform.position,
                        DefaultObject<IGameSceneConfig>.Value.GetLastGalaxyBody().GravityRadius, 1.3f,
                        0.65f);

                    onSpawn = () =>
                    {
                        SpawnTutorialObject("Tutorial/Tutorial_0",
                            _camera.ViewportToWorldPoint(new Vector2(0.8f, 0.5f)));
                        SpawnArrows(0);
                    };
                    // Hides the last spawned energy, if any, so the first step shows no pickup.
                    if (Energy.GetLastSpawnedEnergy)
                        Energy.GetLastSpawnedEnergy.Deactivate();
                    // Input stays blocked until InputTimeshift reopens it at the pause.
                    _blockInput = true;
                    DefaultObject<Ship>.Value.DisableInput();
                    onUpdate = OnUpdateTutorial;
                    break;
                case 1:
                    StatisticsEventsController.SendGameAnalitics("TutorialFirstStep");
                    _targetAngle = -Mathf.Rad2Deg
                                   * (fullOrbit / Vector2.Distance(DefaultObject<Ship>.Value.transform.position,
                                             DefaultObject<IGameSceneConfig>.Value.GetLastGalaxyBody().transform
                                                 .position));

                    DefaultObject<IGameSceneConfig>.Value.GetFirstGalaxyBody().DestroyHelpZone();
                    DefaultObject<IGameSceneConfig>.Value.GetFirstGalaxyBody().DrawTutorialHelpZone(
                        DefaultObject<IGameSceneConfig>.Value.GetLastGalaxyBody().transform.position,
                        DefaultObject<IGameSceneConfig>.Value.GetLastGalaxyBody().GravityRadius, 1.3f,
                        0.65f);

                    onSpawn = () =>
                    {
                        // Places the hint on the screen half away from the energy: with the energy
                        // at viewport x 0.7 the hint goes to x 0.25, otherwise to 0.75.
                        var pos = _camera
                            .WorldToViewportPoint(Energy.GetLastSpawnedEnergy.transform.position).x >
                                  0.5f
                            ? _camera.ViewportToWorldPoint(new Vector2(0.25f, 0.5f)).ToVector2()
                            : _camera.ViewportToWorldPoint(new Vector2(0.75f, 0.5f)).ToVector2();
                        Energy.GetLastSpawnedEnergy.ActivateTutorialLight();
                        SpawnTutorialObject("Tutorial/Tutorial_1", pos);
                        SpawnArrows(1);
                    };

                    // Moves the last spawned energy to the midpoint between the last and first
                    // bodies.
                    Energy.GetLastSpawnedEnergy.transform.position =
                        Vector2.Lerp(DefaultObject<IGameSceneConfig>.Value.GetLastGalaxyBody().transform.position
                            .ToVector2(),
                            DefaultObject<IGameSceneConfig>.Value.GetFirstGalaxyBody().transform.position
                                .ToVector2(), 0.5f);

                    _blockInput = true;
                    DefaultObject<Ship>.Value.DisableInput();
                    onUpdate = OnUpdateTutorial;
                    break;
                case 2:
                    StatisticsEventsController.SendGameAnalitics("TutorialSecondStep");
                    _blockInput = false;
                    DefaultObject<Ship>.Value.EnableInput();
                    // Stops every later call from running any step.
                    PlayerProfile.TutorialPassed = true;
                    break;
            }
        }
    }

    private void OnUpdateTutorial()
    {
        // Direction from the ship to the last body, turned by _targetAngle; the ship's up vector
        // must be within 2 degrees of it.
        Vector2 dir = (DefaultObject<IGameSceneConfig>.Value.GetLastGalaxyBody().transform.position.ToVector2() -
                       DefaultObject<Ship>.Value.transform.position.ToVector2()).Rotate(_targetAngle);
        float angle = Vector2.SignedAngle(DefaultObject<Ship>.Value.transform.up, dir);

        // Once time is frozen this branch keeps running even if the angle drifts, so the resume
        // check still happens.
        if (Time.timeScale <= 0 || (angle > -2 && angle < 2))
        {
            if (DefaultObject<Ship>.Value.GetVelocity().y > 0 &&
                DefaultObject<IGameSceneConfig>.Value.GetFirstGalaxyBody().ActiveStarsCount == 0 &&
                _gameCamera.LocalMovementComplete)
            {
                // The first matching frame pauses; later frames at time scale 0 only wait for the
                // resume input.
                if (Time.timeScale > 0)
                {
                    Time.timeScale = 0f;
                    StartCoroutine(InputTimeshift());
                }
                else if (!_blockInput)
                {
                    // Polled in Update, which still runs at time scale 0.
                    if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space))
                    {
                        if (_tutorialObject)
                            Destroy(_tutorialObject);
                        if (_shipGhost)
                            Destroy(_shipGhost.gameObject);
                        if (_arrows)
                            Destroy(_arrows.gameObject);

                        Time.timeScale = 1f;
                        // Detaches this handler, so the step does not fire again until the next
                        // step installs it.
                        onUpdate = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs in the frame the pause starts; yield return null still advances at time scale 0, so the
    /// help zone is relit every frame until time resumes.
    /// </summary>
    private IEnumerator InputTimeshift()
    {
        _blockInput = false;
        DefaultObject<Ship>.Value.EnableInput();
        onSpawn?.Invoke();

        while (Time.timeScale <= 0)
        {
            yield return null;
            DefaultObject<IGameSceneConfig>.Value.GetFirstGalaxyBody().LightHelpZoneForTutorial();
        }
    }

    private void SpawnShipGhost()
    {
        // Creates a ghost only when none exists, parented under this object at the ship's pose.
        if (!_shipGhost)
            _shipGhost = ResourcesHolder.GetGameItem("Tutorial/RocketGhost",
                DefaultObject<Ship>.Value.transform.position.ToVector2(),
                DefaultObject<Ship>.Value.transform.rotation, transform);
    }

    private void SpawnArrows(int step)
    {
        // Builds the prefab path from the step, e.g. step 1 loads "Tutorial/TutorialArrows_1"; it
        // is skipped if arrows already exist.
        if (!_arrows)
            _arrows = ResourcesHolder.GetGameItem($"Tutorial/TutorialArrows_{step}",
                DefaultObject<Ship>.Value.transform.position.ToVector2(),
                DefaultObject<Ship>.Value.transform.rotation, transform);
    }

    private void SpawnTutorialObject(string prefabName, Vector2 pos)
    {
        // Unparented and rotated like the last galaxy body.
        _tutorialObject = ResourcesHolder.GetGameItem(prefabName, pos,
            DefaultObject<IGameSceneConfig>.Value.GetLastGalaxyBody().transform.rotation, null).gameObject;
        onSpawn = null;
    }

    private void ClearSpawnObjects()
    {
        // Destroys each recorded object and hands ForEach a second action that clears the list.
        _spawnObjects.ForEach(s => Destroy(s.SpawnObject), () => _spawnObjects.Clear());
    }
}
