/*
 * Builds each galaxy's sequence of bodies and hands them out one at a time through static members.
 * SpawnGalaxy fills two parallel static queues, holding one body and one satellite count per slot,
 * and creates a Galaxy object. Callers peek the body queue to get a pooled prefab, then dequeue
 * one body and one satellite count per slot. Game-manager events drive the cycle: loading and
 * closing spawn the current galaxy, and each passed planet updates the counters. Once the body
 * queue is empty, the next galaxy is spawned alongside the current one until the old one reports
 * that it is being destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class GalaxyController : MonoBehaviour {
    [SerializeField]
    Camera _gameCamera;

    /// <summary>
    /// Galaxies in spawn order. Index 0 is the oldest, so during a transition it is the galaxy
    /// being left.
    /// </summary>
    List<Galaxy> _galaxies;
    List<GameObject> _rotatingObjects;
    static int _planetsTotalCount = 0;
    static int _planetsPassedInGalaxy = 0;
    static bool _isNewGalaxy = false;
    static bool _isTransition = false;
    /// <summary>
    /// SpawnGalaxy enqueues exactly one satellite count per body, so the two queues must be
    /// dequeued in step.
    /// </summary>
    static Queue<GalaxiesProperties.GalaxyBody> _planetsQueue = new Queue<GalaxiesProperties.GalaxyBody>();
    static Queue<int> _satellitesOnPlanetsQueue = new Queue<int>();

    public static bool IsLastPlanetInGalaxy {
        get {
            return _planetsQueue.Count == 0;
        }
    }

    /// <summary>
    /// Each read consumes a slot. Reading an empty queue throws InvalidOperationException.
    /// </summary>
    public static int GetSatellitsOnPlanetCount {
        get {
            return _satellitesOnPlanetsQueue.Dequeue();
        }
    }

    public static GalaxiesProperties.GalaxyBody GetNextGalaxyBody {
        get {
            // GetNextBodyObject only peeks, so calling it before this getter yields the prefab for
            // the same body.
            return _planetsQueue.Dequeue();
        }
    }

    public static GalaxiesProperties.GalaxyBody GetGalaxyBodyForFork {
        get {
            return ResourcesHolder.GetGalaxiesProperties().GetAsteroid();
        }
    }

    public static int PlanetTotalCount {
        get {
            return _planetsTotalCount;
        }
    }

    public static int PlanetPassedInGalaxy {
        get {
            return _planetsPassedInGalaxy;
        }
    }

    public static GalaxiesProperties.Galaxy GetCurrentGalaxy {
        get {
            return ResourcesHolder.GetGalaxiesProperties().Galaxies[GalaxyIndex];
        }
    }

    public static int GalaxyIndex {
        get {
            return PlayerProfile.PassedGalaxiesCount;
        }
    }

    public static int NextGalaxyIndex {
        get {
            // Clamps at the last configured galaxy. With 5 galaxies and PassedGalaxiesCount 4, 5 >
            // 5 is false, so 4 is returned and the final galaxy repeats.
            return (ResourcesHolder.GetGalaxiesProperties().Galaxies.Length > PlayerProfile.PassedGalaxiesCount + 1) ? (PlayerProfile.PassedGalaxiesCount + 1) : PlayerProfile.PassedGalaxiesCount;
        }
    }

    public static bool IsNewGalaxy {
        get {
            return _isNewGalaxy;
        }
    }

    public static bool IsTransition {
        get {
            return _isTransition;
        }
    }

    public static GalaxyBodyBase GetNextBodyObject() {
        ePoolObject objectName = _planetsQueue.Peek().PoolName;
        return UnityPoolManager.Instance.Pop<GalaxyBodyBase>(objectName, string.Format("GameItems/Galaxy{0}", objectName));
    }

    public static GalaxyBodyBase GetNextBodyObjectForFork() {
        return UnityPoolManager.Instance.Pop<GalaxyBodyBase>(ePoolObject.Asteroid, "GameItems/GalaxyAsteroid");
    }

    void Start() {
        _galaxies = new List<Galaxy>();

        Galaxy.OnOldGalaxyDestroy += RemoveOldGalaxy;
        DefaultObject<IGameManager>.Value.OnPlanetPassed += PlanetPassed;
        DefaultObject<IGameManager>.Value.OnGameBegin += GameBegin;
        DefaultObject<IGameManager>.Value.OnGameLoaded += Init;
        DefaultObject<IGameManager>.Value.OnGameClose += GameClose;

        GameSceneCamera.OnMovementStateChange += MovementChange;
    }

    void OnDestroy() {
        DefaultObject<IGameManager>.Value.OnPlanetPassed -= PlanetPassed;
        DefaultObject<IGameManager>.Value.OnGameBegin -= GameBegin;
        DefaultObject<IGameManager>.Value.OnGameLoaded -= Init;
        DefaultObject<IGameManager>.Value.OnGameClose -= GameClose;

        GameSceneCamera.OnMovementStateChange -= MovementChange;
        Galaxy.OnOldGalaxyDestroy -= RemoveOldGalaxy;
    }

    void NextGalaxy() {
        _isTransition = true;
        _isNewGalaxy = true;

        // The new galaxy is placed at the oldest galaxy's height. PlanetPassed and RemoveOldGalaxy
        // clear the two flags later.
        SpawnGalaxy(NextGalaxyIndex, _galaxies[0].GetHeight());
    }

    /// <summary>
    /// Спавн новой галактики, выбор типов планет и создание соответствующих очередей в зависимости от индекса галактики
    /// </summary>
    void SpawnGalaxy(int galaxyIndex, float height) {
        // Declared outside both loops, so a pulsar forces an asteroid in the next in-between slot,
        // even when a planet comes between them.
        bool wasLastPulsar = false;
        _planetsQueue.Clear();
        // Any unconsumed slots of the previous galaxy are dropped.
        _satellitesOnPlanetsQueue.Clear();

        // These are indices into the Planets array, not queue slots.
        List<int> planetsWithSatellites = GetPlanetsWithSatellites(galaxyIndex);

        for(int p = 0; p < ResourcesHolder.GetGalaxiesProperties().Galaxies[galaxyIndex].Planets.Length; p++) {
            _planetsQueue.Enqueue(ResourcesHolder.GetGalaxiesProperties().Galaxies[galaxyIndex].Planets[p]);

            if(planetsWithSatellites.Contains(p)) {
                // The integer Random.Range excludes its upper bound, so this yields 1 to top, for
                // example 1 or 2 in galaxies 2 to 7.
                _satellitesOnPlanetsQueue.Enqueue(Random.Range(1, GetSatellitesTopMeasure(galaxyIndex) + 1));
            }
            else {
                _satellitesOnPlanetsQueue.Enqueue(0);
            }

            // With 2 in-between bodies the queue reads planet, body, body, planet, body, body, and
            // so on.
            for(int a = 0; a < ResourcesHolder.GetGalaxiesProperties().Galaxies[galaxyIndex].AsteroidsBetweenPlanets; a++) {
                // About 60% asteroids and 40% pulsars. In galaxy 0, every in-between body after
                // planets 0 and 1 is an asteroid.
                if(Random.value > 0.4f || wasLastPulsar || ((galaxyIndex == 0) && (p < 2))) {
                    wasLastPulsar = false;
                    _planetsQueue.Enqueue(ResourcesHolder.GetGalaxiesProperties().GetAsteroid());
                }
                else {
                    wasLastPulsar = true;
                    _planetsQueue.Enqueue(ResourcesHolder.GetGalaxiesProperties().GetPulsar());
                }
                    
                // The count is this slot's index. Odd slots get no satellites three times in four,
                // even slots always get 1 to top, and galaxy 0 keeps its first eight slots bare.
                if((_satellitesOnPlanetsQueue.Count % 2 != 0 && Random.value > 0.25f) || ((galaxyIndex == 0) && _satellitesOnPlanetsQueue.Count < 8)) {
                    _satellitesOnPlanetsQueue.Enqueue(0);
                }
                else {
                    _satellitesOnPlanetsQueue.Enqueue(Random.Range(1, GetSatellitesTopMeasure(galaxyIndex) + 1));
                }
            }
        }

        // Counts planets plus in-between bodies, so 10 planets with 2 between each gives 30.
        _planetsTotalCount = _planetsQueue.Count;

        _galaxies.Add(ResourcesHolder.GetGameItem<Galaxy>("Galaxy", Vector3.zero, _gameCamera.transform.rotation, transform).Init(galaxyIndex, Vector3.up * height + Vector3.forward * 15));
    }

    /// <summary>
    /// Later galaxies get three planets with satellites, taken from indices 1–2, 3–5 and 6–9.
    /// Galaxy 0 gets two, from 4–6 and 8–9. Indices past the end of Planets never match.
    /// </summary>
    List<int> GetPlanetsWithSatellites(int galaxyIndex) {
        List<int> ret = new List<int>();

        if(galaxyIndex > 0) {
            ret.Add(Random.Range(1, 3));
            ret.Add(Random.Range(3, 6));
            ret.Add(Random.Range(6, 10));
        }
        else {
            ret.Add(Random.Range(4, 7));
            ret.Add(Random.Range(8, 10));
        }

        return ret;
    }

    /// <summary>
    /// Caps satellites per body at 1 for galaxies 0–1, 2 for galaxies 2–7, and 3 from galaxy 8 on.
    /// </summary>
    int GetSatellitesTopMeasure(int galaxyIndex) {
        if(galaxyIndex < 2) {
            return 1;
        }
        if(galaxyIndex < 8) {
            return 2;
        }
        return 3;
    }

    void RemoveOldGalaxy() {
        // Notices outside a transition are ignored. Otherwise the oldest galaxy is destroyed and
        // the transition ends.
        if(!_isTransition) {
            return;
        }
        _isTransition = false;
        Destroy(_galaxies[0].gameObject);
        _galaxies.RemoveAt(0);
    }

    void PlanetPassed(int planetPassed) {
        // The flag was set by the previous pass's NextGalaxy, so this is the first pass inside the
        // new galaxy. The counter restarts and the profile moves to the same clamped index that
        // was spawned.
        if(_isNewGalaxy) {
            _planetsPassedInGalaxy = 0;
            PlayerProfile.PassedGalaxiesCount = NextGalaxyIndex;
        }
        else {
            _planetsPassedInGalaxy += 1;
        }

        _isNewGalaxy = false;

        // Runs before CreateNewGalaxyBodyState, so by that call the queues already hold the next
        // galaxy's bodies.
        if(IsLastPlanetInGalaxy) {
            NextGalaxy();
        }

        DefaultObject<IGameSceneConfig>.Value.CreateNewGalaxyBodyState(true);

        if(_isTransition) {
            _galaxies.ForEach(g => {
                g.SetPositionOffset();
            });
        }

        // This is still true only if NextGalaxy ran during this call.
        if(_isNewGalaxy) {
            _galaxies[0].EnableCapture();
        }
    }

    /// <summary>
    /// Runs on every camera StandardMove change. During a transition, galaxies are parented here
    /// while movement is standard and detached to the scene root otherwise.
    /// </summary>
    void MovementChange(bool standard) {
        if(!_isTransition) {
            return;
        }

        if(standard) {
            _galaxies.ForEach(g => {
                g.transform.SetParent(transform);
            });
        }
        else {
            _galaxies.ForEach(g => {
                g.transform.parent = null;
            });
        }
    }

    void Init() {
        SpawnGalaxy(PlayerProfile.PassedGalaxiesCount, 0);
    }

    void GameBegin() {
        _planetsPassedInGalaxy = 0;
        _isNewGalaxy = false;
        _isTransition = false;
    }

    void GameClose() {
        _isNewGalaxy = false;


        // The second callback clears the list. The current galaxy is then spawned again at height
        // 0.
        _galaxies.ForEach(g => {
            Destroy(g.gameObject);
        }, () => {
            _galaxies.Clear();
        });

        SpawnGalaxy(PlayerProfile.PassedGalaxiesCount, 0);
    }
}
