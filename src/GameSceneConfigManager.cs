/*
 * Builds and maintains the on-screen layout of galaxy bodies as the player advances, keeping a
 * short ordered list in which index 0 is the body the view is built around and the last entry is
 * the newest. CreateNewGalaxyBodyState is the entry point: it trims old bodies by list size and
 * calls ChoosePositionAndSetupPlanet, which turns and re-targets the camera pivot, places a new
 * body near the top of the view, may add a second "fork" body, and spawns score markers and
 * pickups. lastPlanetsCentre carries the average body position from one setup to the next and sets
 * which way the view turns. Game-manager events re-create the ship or rebuild everything through
 * FullReset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class GameSceneConfigManager : MonoBehaviour, IGameSceneConfig {
    #region Структуры
    /// <summary>
    /// Mutable holder for a search radius, candidate points and the chosen point, so the grid
    /// callbacks in ChoosePositionAndSetupPlanet can write into it.
    /// </summary>
    private class ConfigDataContext {
        public float              radius;
        public List<Vector3>      suitablePositions;
        public Vector3            usedPosition;
    }
    #endregion
    
    [SerializeField]
    private Camera          _camera;
    /// <summary>
    /// Counts down from the galaxy's StepsToRadiusDecay by one per passed planet, clamped to
    /// 0..StepsToRadiusDecay; reset in Awake and FullReset.
    /// </summary>
    private int             currentDecayStep;
    private Ship            activeShip;
    public  Camera          GameCamera => _camera;
    /// <summary>
    /// True when the latest setup added a fork body; it blocks a fork on the next setup and blocks
    /// the bonus ship and autopilot booster in the same setup.
    /// </summary>
    private bool            _prevScreenFork;
    /// <summary>
    /// Set once the best-score marker has spawned, so it appears once per run until FullReset; it
    /// also suppresses the last-score marker.
    /// </summary>
    private bool                            _showBestScore;
    private Transform                       _bestScoreGO;
    private Transform                       _lastScoreGO;
    private BonusShip                       _bonusShip;
    /// <summary>
    /// Average position of all bodies after the previous setup; the direction from it to the ship's
    /// current body becomes the new camera "up".
    /// </summary>
    private Vector3                         lastPlanetsCentre;
    public  List<GalaxyBodyBase>            GalaxyBodies => _galaxyBodies;
    private readonly List<GalaxyBodyBase>   _galaxyBodies = new List<GalaxyBodyBase>();

    /// <summary>
    /// Any existing ship is destroyed first, so at most one ship from this method exists; the
    /// prefab is chosen by PlayerProfile.ShipName and parented here.
    /// </summary>
    public void CreateNewShip(GalaxyBodyBase galaxyBody, bool createNewPlanet, bool activateShip) {
        if (activeShip)
            Destroy(activeShip.gameObject);
        activeShip = ResourcesHolder.GetShip(PlayerProfile.ShipName, transform);
        activeShip.Init(galaxyBody, createNewPlanet, activateShip);
    }

    /// <summary>
    /// Both accessors throw on an empty list, so callers rely on at least one body being present.
    /// </summary>
    public GalaxyBodyBase GetFirstGalaxyBody() => _galaxyBodies[0];
    public GalaxyBodyBase GetLastGalaxyBody() => _galaxyBodies[_galaxyBodies.Count - 1];

    /// <summary>
    /// Returns the midpoint between a side point of the first body and a side point of the last
    /// body. Side points lie perpendicular to the line joining the two bodies in the XY plane, and
    /// the side used for each body depends on which way the default Ship's velocity turns around
    /// that body.
    /// </summary>
    private Vector3 GetPickUpPositionOutsideOrbit() {
        int last = _galaxyBodies.Count - 1;
        Vector3 leftPoint;
        var firstBodyPos = _galaxyBodies[0].transform.position;
        Vector3 lastBodyPos = _galaxyBodies[last].transform.position;
        var planeBothBodies = new Plane(lastBodyPos - firstBodyPos, firstBodyPos);
        // Radius halfway between the collider size and the gravity radius, e.g. collider 1 and
        // gravity 3 give (3 - 1) * 0.5 + 1 = 2.
        var firstBodyRadiusSum =  (_galaxyBodies[0].GravityRadius - _galaxyBodies[0].BodyColliderActualSize) * 0.5f + _galaxyBodies[0].BodyColliderActualSize;
        var firstBodyLeftPoint = firstBodyPos + Vector3.Cross(planeBothBodies.normal, Vector3.forward).normalized * firstBodyRadiusSum;
        var firstBodyRightPoint = firstBodyPos - Vector3.Cross(planeBothBodies.normal, Vector3.forward).normalized * firstBodyRadiusSum;
        Vector3 centerPoint = DefaultObject<Ship>.Value.transform.position;
        var orbitCheckPlane = new Plane(firstBodyPos - centerPoint, centerPoint);
        // Perpendicular to the ship-to-body direction in the XY plane; a positive dot with the
        // velocity selects the right-hand point.
        var orbitCheckVector = Vector3.Cross(Vector3.forward, orbitCheckPlane.normal);

        leftPoint = Vector3.Dot(orbitCheckVector, DefaultObject<Ship>.Value.GetComponent<Rigidbody2D>().velocity) > 0 ? firstBodyRightPoint : firstBodyLeftPoint;
        Vector3 rightPoint;
        var lastBodyRadiusSum =  (_galaxyBodies[last].GravityRadius - _galaxyBodies[last].BodyColliderActualSize) * 0.5f + _galaxyBodies[last].BodyColliderActualSize;
        var lastBodyLeftPoint = lastBodyPos + Vector3.Cross(planeBothBodies.normal, Vector3.forward).normalized * lastBodyRadiusSum;
        var lastBodyRightPoint = lastBodyPos - Vector3.Cross(planeBothBodies.normal, Vector3.forward).normalized * lastBodyRadiusSum;

        var lastOrbitCheckPlane = new Plane(lastBodyPos - centerPoint, centerPoint);
        var lastOrbitCheckVector = Vector3.Cross(Vector3.forward, lastOrbitCheckPlane.normal);
        rightPoint = Vector3.Dot(lastOrbitCheckVector, DefaultObject<Ship>.Value.GetComponent<Rigidbody2D>().velocity) > 0 ? lastBodyRightPoint : lastBodyLeftPoint;

        return Vector3.Lerp(leftPoint, rightPoint, 0.5f);
    }    

    /// <summary>
    /// Score markers are destroyed before every rebuild. The switch is keyed on how many bodies
    /// exist: 0 builds the start layout, 1 adds a second body with no random tilt, 2 drops the
    /// oldest body, 3 (after a fork) keeps only the body the ship is on. Any other count does
    /// nothing.
    /// </summary>
    public void CreateNewGalaxyBodyState(bool game = true) {
        if (_bestScoreGO)
            Destroy(_bestScoreGO.gameObject);
        if (_lastScoreGO)
            Destroy(_lastScoreGO.gameObject);
        // Passed to the generator as the steps left before radius decay; it shrinks by one per
        // passed planet.
        int stepsToDecay = GalaxyController.GetCurrentGalaxy.StepsToRadiusDecay - DefaultObject<IGameManager>.Value.PlanetPassedCount();
        var generator = new PlanetSizesGenerator();
        float generatedBodyRadiusScale;
        float generatedGravityRadius;
        switch (_galaxyBodies.Count) {
            case 0:
                // No previous body exists, so zero scale and gravity are passed; orthographicSize
                // * aspect is half the visible width.
                generator.SizesRandom(stepsToDecay, 0.25f, 0.25f,0,0, _camera.orthographicSize * _camera.aspect, out generatedBodyRadiusScale, out generatedGravityRadius);
                // Viewport (0.5, 0) is the bottom centre of the view; z is forced to 0 to put the
                // body in the play plane, and lifting by the gravity radius makes its gravity zone
                // touch the bottom edge.
                var position = _camera.ViewportToWorldPoint(Vector3.right * 0.5f);
                position.z = 0;
                position.y += generatedGravityRadius;

                GalaxyBodyBase body = GalaxyController.GetNextBodyObject();
                body.Init(false, false, position, _camera.transform.rotation, transform, generatedBodyRadiusScale, generatedGravityRadius, false);
                _galaxyBodies.Add(body);
                lastPlanetsCentre = _galaxyBodies[0].transform.position;
                CreateNewShip(_galaxyBodies[0], false, false);
                // The recursion now sees one body and goes to case 1, so startup always ends with
                // two bodies and an inactive ship.
                CreateNewGalaxyBodyState(false);
                break;
            case 1:
                generator.SizesRandom(stepsToDecay, 0.25f, 0.25f,_galaxyBodies[0].BodyScale, _galaxyBodies[0].GravityRadius, _camera.orthographicSize * _camera.aspect, out generatedBodyRadiusScale, out generatedGravityRadius);
                ChoosePositionAndSetupPlanet(generatedGravityRadius, generatedBodyRadiusScale, false);
                DrawHelpZone();
                break;
            case 2:
                _galaxyBodies[0].Deactivate();
                _galaxyBodies.RemoveAt(0);
                generator.SizesRandom(stepsToDecay, 0.25f, 0.25f,_galaxyBodies[_galaxyBodies.Count - 1].BodyScale, _galaxyBodies[_galaxyBodies.Count - 1].GravityRadius, _camera.orthographicSize * _camera.aspect, out generatedBodyRadiusScale, out generatedGravityRadius);
                ChoosePositionAndSetupPlanet(generatedGravityRadius, generatedBodyRadiusScale);
                DrawHelpZone();
                break;
            case 3:
                var currentGalaxyBody = DefaultObject<Ship>.Value.GetCurrentGalaxyBody();
                // Every body other than the ship's current one is deactivated and removed, which
                // leaves one body before the new one is added.
                _galaxyBodies.Where(u => u != currentGalaxyBody)
                    .ForEach(u => u.Deactivate());
                _galaxyBodies.RemoveAll(u => u != currentGalaxyBody);
                generator.SizesRandom(stepsToDecay, 0.25f, 0.25f, _galaxyBodies[_galaxyBodies.Count - 1].BodyScale, _galaxyBodies[_galaxyBodies.Count - 1].GravityRadius, _camera.orthographicSize * _camera.aspect, out generatedBodyRadiusScale, out generatedGravityRadius);
                ChoosePositionAndSetupPlanet(generatedGravityRadius, generatedBodyRadiusScale);
                DrawHelpZone();
                break;
        }
    }

    /// <summary>
    /// Draws a help zone from body 0 to each later body.
    /// </summary>
    private void DrawHelpZone() {
        for (int i = 1; i < _galaxyBodies.Count; i++) {
            _galaxyBodies[0].DrawHelpZone(_galaxyBodies[i], 1, 1);
        }
    }

    /// <summary>
    /// Returns a point at the top-centre x of the view, one radius below the top edge, at z -10,
    /// and draws a yellow debug ray there for 10 seconds.
    /// </summary>
    private Vector3 GetNextCameraPositin(float radius) {
        var viewSpawnPoint =  _camera.ViewportToWorldPoint(new Vector3(.5f, 1f)) - _camera.transform.up * radius;
        var cameraPosition =  _camera.ViewportToWorldPoint(new Vector3(.5f, 1f));
        Debug.DrawRay(new Vector3(cameraPosition.x, viewSpawnPoint.y), _camera.transform.right * 10, Color.yellow, 10);
        return new Vector3(cameraPosition.x, viewSpawnPoint.y, -10);
    }
    

    /// <summary>
    /// The radius is padded by 10% (2 becomes 2.2). The point sits one padded radius below the top
    /// edge, and horizontally is random between edges inset by the padded radius once the tutorial
    /// is passed, otherwise centred.
    /// </summary>
    private Vector3 GetNextPlanetSpawnPoint(float radius, Vector3 botPoint) {
        
        radius *= 1.1f;
        var viewSpawnPoint =  _camera.ViewportToWorldPoint(new Vector3(.5f, 1f)) - _camera.transform.up * radius;
        var leftblockPoint =  _camera.ViewportToWorldPoint(new Vector3(0, .5f)) + _camera.transform.right * radius;
        var rightblockPoint =  _camera.ViewportToWorldPoint(new Vector3(1, .5f)) - _camera.transform.right * radius;

        var viewSpawnPointViewport = _camera.WorldToViewportPoint(viewSpawnPoint);
        var leftblockPointViewport = _camera.WorldToViewportPoint(leftblockPoint);
        var rightblockPointViewport = _camera.WorldToViewportPoint(rightblockPoint);


        var horiz = PlayerProfile.TutorialPassed ? UnityEngine.Random.Range(leftblockPointViewport.x, rightblockPointViewport.x) : Vector2.Lerp(leftblockPointViewport, rightblockPointViewport, 0.5f).x;
        return _camera.ViewportToWorldPoint(new Vector3(horiz, viewSpawnPointViewport.y, 0));
    }

    /// <summary>
    /// Same padded top row as GetNextPlanetSpawnPoint, but the x is the left inset edge when the
    /// ship orbits clockwise and the right one otherwise; z is set to 0.
    /// </summary>
    private Vector3 ReplacePlanetForFork(float radius) {
        radius *= 1.1f;
        var viewSpawnPoint = _camera.ViewportToWorldPoint(new Vector3(.5f, 1f)) - _camera.transform.up * radius;
        var leftblockPoint = _camera.ViewportToWorldPoint(new Vector3(0, .5f)) + _camera.transform.right * radius;
        var rightblockPoint = _camera.ViewportToWorldPoint(new Vector3(1, .5f)) - _camera.transform.right * radius;

        var viewSpawnPointViewport = _camera.WorldToViewportPoint(viewSpawnPoint);
        var leftblockPointViewport = _camera.WorldToViewportPoint(leftblockPoint);
        var rightblockPointViewport = _camera.WorldToViewportPoint(rightblockPoint);
        var pos = _camera.ViewportToWorldPoint(new Vector3(activeShip.ClockwiseDir ? leftblockPointViewport.x : rightblockPointViewport.x, viewSpawnPointViewport.y));
        pos.z = 0;
        return pos;
    }

    /// <summary>
    /// Like GetNextPlanetSpawnPoint without padding, always choosing a random x between the inset
    /// edges.
    /// </summary>
    private Vector3 GetPlanetSpawnPointForFork(float radius, Vector3 botPoint) {
        var viewSpawnPoint = _camera.ViewportToWorldPoint(new Vector3(.5f, 1f)) - _camera.transform.up * radius;
        var viewSpawnPointBot = _camera.ViewportToWorldPoint(new Vector3(.5f, botPoint.y)) + _camera.transform.up * radius;
        var leftblockPoint = _camera.ViewportToWorldPoint(new Vector3(0, .5f)) + _camera.transform.right * radius;
        var rightblockPoint = _camera.ViewportToWorldPoint(new Vector3(1, .5f)) - _camera.transform.right * radius;

        var viewSpawnPointViewport = _camera.WorldToViewportPoint(viewSpawnPoint);
        var leftblockPointViewport = _camera.WorldToViewportPoint(leftblockPoint);
        var rightblockPointViewport = _camera.WorldToViewportPoint(rightblockPoint);
        return _camera.ViewportToWorldPoint(new Vector3(UnityEngine.Random.Range(leftblockPointViewport.x, rightblockPointViewport.x), viewSpawnPointViewport.y));
    }

    /// <summary>
    /// Samples the view on a 50 by 50 viewport grid (step 0.02) over columns xStart..xEnd-1 and
    /// rows yStart..yEnd-1. The four edge planes face inward, so a point is kept only if it is more
    /// than radius inside every edge; onEach runs for each kept point in column-then-row order.
    /// </summary>
    private List<Vector3> SplitGridForRadius(float radius, int xStart = 0, int xEnd = 50, int yStart = 0, int yEnd = 50, Action<int, int, Vector3> onEach = null) {
        List<Vector3> res = new List<Vector3>();
        var clipPlaneLeft = new Plane(_camera.transform.right, _camera.ViewportToWorldPoint(new Vector3(0f, 0.5f)));
        var clipPlaneRight = new Plane(-_camera.transform.right, _camera.ViewportToWorldPoint(new Vector3(1, 0.5f)));
        var clipPlaneUpper = new Plane(-_camera.transform.up, _camera.ViewportToWorldPoint(new Vector3(0.5f, 1f)));
        var clipPlaneBot = new Plane(_camera.transform.up, _camera.ViewportToWorldPoint(new Vector3(0.5f, 0f)));
        
        for (int i = xStart; i < xEnd; i++) {
            for (int j = yStart; j < yEnd; j++) {
                var wPos = _camera.ViewportToWorldPoint(new Vector3(i / 50f ,j / 50f));
                if (new[] {clipPlaneLeft, clipPlaneRight, clipPlaneUpper, clipPlaneBot}.All(u => u.GetDistanceToPoint(wPos) > radius)) {
                    res.Add(wPos);
                    onEach?.Invoke(i, j, wPos);
                }
            }    
        }
        
        return res;
    }

    /// <summary>
    /// Runs in this order: work out the new up direction, re-centre and turn the camera pivot on
    /// body 0, place the new body near the top of the turned view, spawn markers and pickups, maybe
    /// add a fork body, then store the new body average.
    /// </summary>
    private void ChoosePositionAndSetupPlanet(float generatedGravityRadius, float generatedBodyRadiusScale, bool randomizeUp = true) {
        Vector3 normBetweenBodies = DefaultObject<Ship>.Value.GetCurrentGalaxyBody().transform.position - lastPlanetsCentre;
        // When the ship is on the body that equals the stored centre, as right after the start
        // layout, this is a zero vector and the magnitude check below keeps the untilted
        // direction.
        normBetweenBodies.Normalize();

        Vector3 dirOnBody = Vector3.Cross(normBetweenBodies, Vector3.forward);
        // x is the difference of two values in 0..1, so it lies in (-1, 1) and tilts the up
        // direction by at most 45 degrees; without randomizeUp it is straight up.
        Vector3 cameraUpDirInPlane = new Vector3((randomizeUp ? UnityEngine.Random.value - UnityEngine.Random.value : 0f), 1).normalized;

        // Maps the local (x, y) onto the basis (sideways, toward the current body).
        cameraUpDirInPlane = normBetweenBodies.magnitude > 0 ? (cameraUpDirInPlane.x * dirOnBody + cameraUpDirInPlane.y * normBetweenBodies).normalized : cameraUpDirInPlane;
        if (GalaxyController.IsTransition) {
            cameraUpDirInPlane = _camera.transform.up.normalized;
        }
        
        // Moves the pivot to the camera without moving the camera: after re-parenting the camera
        // keeps its world position, so its local offset becomes zero.
        var pivot = _camera.transform.parent;
        _camera.transform.parent = null;
        pivot.position = _camera.transform.position;
        _camera.transform.parent = pivot;
        var targetPos = Vector3.zero;
        {
            var cd = new ConfigDataContext();
            cd.suitablePositions = new List<Vector3>();
            cd.radius = _galaxyBodies[0].GravityRadius + 0.15f;
            // Only column 25 (viewport x 0.5) is scanned, rows upward; the callback overwrites the
            // point each time, so the highest kept point wins, and with none kept it stays the
            // zero vector.
            cd.suitablePositions = SplitGridForRadius(cd.radius, 25, 26, 0, 50, (x, y, wPos) => {
                cd.usedPosition = wPos;
            });
            
            // Converts that world point into pivot-local coordinates by moving the camera there
            // temporarily and restoring it.
            var savedLocalPos = _camera.transform.localPosition;
            _camera.transform.position = cd.usedPosition;
            var targetLocalPos = _camera.transform.localPosition;
            _camera.transform.localPosition = savedLocalPos;
            
            // The pivot targets body 0 at z -10; LookatEnd minus LookatStart equals the up
            // direction, which becomes the pivot's up below.
            DefaultObject<GameSceneCamera>.Value.TargetPos = _galaxyBodies[0].transform.position - 10 * Vector3.forward;
            DefaultObject<GameSceneCamera>.Value.LookatStart = DefaultObject<GameSceneCamera>.Value.TargetPos;
            DefaultObject<GameSceneCamera>.Value.LookatEnd = DefaultObject<GameSceneCamera>.Value.TargetPos + cameraUpDirInPlane;
            DefaultObject<GameSceneCamera>.Value.TargetLocalCameraPos = targetLocalPos;
            
            // ToVector2 drops the local z.
            _camera.transform.localPosition = targetLocalPos.ToVector2();
        }
        // The pivot is snapped to the target at once so every viewport query below uses the final
        // view.
        _camera.transform.parent.position = DefaultObject<GameSceneCamera>.Value.TargetPos; 
        _camera.transform.parent.up = DefaultObject<GameSceneCamera>.Value.LookatEnd - DefaultObject<GameSceneCamera>.Value.LookatStart;
        var passedPlanetsCount = DefaultObject<IGameManager>.Value.PlanetPassedCount();
        bool scorePointSpawned = false;
        bool energySpawned = false;

        var config = new ConfigDataContext();
        config.suitablePositions = new List<Vector3>();
        config.radius = generatedGravityRadius + 0.15f;
        {
            // Viewport position of the top of body 0's gravity zone plus the 0.15 margin.
            targetPos = _camera.WorldToViewportPoint(_galaxyBodies[0].transform.position + _camera.transform.up * (_galaxyBodies[0].GravityRadius + 0.15f));
            config.usedPosition = GetNextPlanetSpawnPoint(config.radius, targetPos);
            config.usedPosition.z = 0;
            GalaxyBodyBase body = GalaxyController.GetNextBodyObject();
            body.Init(true, GalaxyController.IsNewGalaxy, config.usedPosition, _camera.transform.rotation, transform, generatedBodyRadiusScale, generatedGravityRadius, false);
            _galaxyBodies.Add(body);
            
            
            if (!GalaxyController.IsNewGalaxy) {
                // Marker placed midway between body 0 and the new body; the best-score marker sets
                // _showBestScore, so when best and last score both equal the passed count only the
                // best marker appears.
                if (passedPlanetsCount > 0 && PlayerProfile.BestScore == passedPlanetsCount && !_showBestScore) {
                    scorePointSpawned = true;
                    _showBestScore = true;
                    _bestScoreGO = ResourcesHolder.GetGameItem("BestScorePoint", ((_galaxyBodies[0].transform.position + config.usedPosition).ToVector2() * 0.5f), _camera.transform.parent.rotation, transform);
                }
                
                if (passedPlanetsCount > 0 && PlayerProfile.LastScore == passedPlanetsCount && !_showBestScore) {
                    scorePointSpawned = true;
                    _lastScoreGO = ResourcesHolder.GetGameItem("LastScorePoint", ((_galaxyBodies[0].transform.position + config.usedPosition).ToVector2() * 0.5f), _camera.transform.parent.rotation, transform);
                }

                // Energy schedule: every setup below 5 passed; even counts 6 to 14; counts above
                // 15 that are multiples of 4; otherwise above 16 a 60% roll. 5, 15 and other odd
                // counts below 15 get none.
                if (passedPlanetsCount > 15 && passedPlanetsCount % 4 == 0) {
                    energySpawned = true;
                    SpawnEnergy();
                }
                else if (passedPlanetsCount < 5) {
                    energySpawned = true;
                    SpawnEnergy();
                }
                else if(passedPlanetsCount < 15 && passedPlanetsCount % 2 == 0) {
                    energySpawned = true;
                    SpawnEnergy();
                }

                if (!energySpawned && passedPlanetsCount > 16) {
                    if (UnityEngine.Random.value <= 0.6f) {
                        energySpawned = true;
                        SpawnEnergy();
                    }
                }
            }
        }

        // A fork needs a 75% roll, a non-planet new body, no score marker, more passes than
        // StepsToRadiusDecay, no transition, not the galaxy's last planet, no fork last time and
        // no energy; the else branch clears the flag, so forks never come on two setups in a row.
        if (UnityEngine.Random.value > 0.25f && 
            !_galaxyBodies[_galaxyBodies.Count - 1].IsPlanet &&
            !scorePointSpawned &&
            (passedPlanetsCount > GalaxyController.GetCurrentGalaxy.StepsToRadiusDecay) &&
            !GalaxyController.IsTransition &&
            !GalaxyController.IsLastPlanetInGalaxy &&
            !_prevScreenFork &&
            !energySpawned) {
            var cdInner = new ConfigDataContext();
            cdInner.suitablePositions = new List<Vector3>();
            cdInner.radius = generatedGravityRadius + 0.15f;
            // The new body is later moved to the side edge chosen by the ship's orbit direction.
            Vector3 posibleFirstPlanetPositionForFork = ReplacePlanetForFork(generatedGravityRadius);
            
            // Scans all 2500 grid points, keeping those whose spacing from body 0 and from the
            // moved body exceeds both gravity radii plus the margin; index 1 is the new body, as
            // two bodies exist here.
            SplitGridForRadius(cdInner.radius, 0, 50, 0, 50, (x, y, wPos) => {
                wPos.z = 0;
                if (Vector3.Distance(wPos, _galaxyBodies[0].transform.position) > cdInner.radius + _galaxyBodies[0].GravityRadius &&
                    Vector3.Distance(wPos, posibleFirstPlanetPositionForFork) > cdInner.radius + _galaxyBodies[1].GravityRadius) {
                    cdInner.suitablePositions.Add(wPos);
                }
            });

            // With no free point no fork is made and the new body stays where it was placed.
            if (cdInner.suitablePositions.Count > 0) {
                _galaxyBodies[_galaxyBodies.Count - 1].transform.position = posibleFirstPlanetPositionForFork;
                _prevScreenFork = true;
                
                cdInner.usedPosition = cdInner.suitablePositions[UnityEngine.Random.Range(0, cdInner.suitablePositions.Count)];
                // Starts from a random candidate and over 150 random draws keeps one only if it is
                // farther from both bodies than the current choice.
                for (int i = 0; i < 150; i++) {
                    var newPos = cdInner.suitablePositions[UnityEngine.Random.Range(0, cdInner.suitablePositions.Count)];
                    if (Vector3.Distance(newPos, _galaxyBodies[0].transform.position) > Vector3.Distance(cdInner.usedPosition, _galaxyBodies[0].transform.position) && 
                        Vector3.Distance(newPos, _galaxyBodies[1].transform.position) > Vector3.Distance(cdInner.usedPosition, _galaxyBodies[1].transform.position)) {
                        cdInner.usedPosition = newPos;
                    }
                }
                cdInner.usedPosition.z = 0;
                GalaxyBodyBase body = GalaxyController.GetNextBodyObjectForFork();
                body.Init(true, false, cdInner.usedPosition, _camera.transform.rotation, transform, generatedBodyRadiusScale, generatedGravityRadius, true);
                _galaxyBodies.Add(body);
            }
        } else {
            _prevScreenFork = false;
        }

        
        // The bonus ship spawns only when none is held, after more than 2 passes, and not on a
        // fork setup.
        if (_bonusShip == null && passedPlanetsCount > 2 && !_prevScreenFork) {
            SpawnBonusShip();
        }

        // 40% chance for an autopilot booster when the player does not already have one, with no
        // energy and no fork this setup.
        if (!BoostersController.Contains(eBooster.AutoPilot) && UnityEngine.Random.value < .4f && !energySpawned && !_prevScreenFork) {
            SpawnAutoPilotBooster();
        }

        
        lastPlanetsCentre = Vector3.zero;
        foreach (var v in _galaxyBodies) {
            lastPlanetsCentre += v.transform.position;
        }

        // The count is at least one here because a body was just added.
        lastPlanetsCentre /= _galaxyBodies.Count;
    }

    private void SpawnBonusShip() {
        int horSign = UnityEngine.Random.value > 0.5f ? 1 : -1;
        int vertSign = UnityEngine.Random.value > 0.5f ? 1 : -1;
        // Each sign is +1 or -1 with even odds; the last argument is the full visible width.
        _bonusShip = ResourcesHolder.GetPrefabWithObject<BonusShip>("Bonuses/BonusShip").Init(GetLastGalaxyBody(), horSign, vertSign, (_camera.orthographicSize * _camera.aspect * 2));
    }
    
    private void SpawnAutoPilotBooster() {
        // Pooled pickups are placed by GetPickUpPositionOutsideOrbit, which reads the default
        // Ship's velocity.
        UnityPoolManager.Instance.Pop<ViewBoosters>(eBooster.AutoPilot, "GameItems/Boosters/AutoPilotBooster")
                        .Init(GetPickUpPositionOutsideOrbit(), GetLastGalaxyBody().transform.rotation, transform);
    }

    private void SpawnEnergy() {
        UnityPoolManager.Instance.Pop<Energy>(ePoolObject.Energy, "GameItems/Energy")
                        .Init(GetPickUpPositionOutsideOrbit(), _camera.transform.rotation, transform);
    }
    
    /// <summary>
    /// Registers this instance and builds the size tables from the current galaxy's ranges before
    /// Start generates any body; it needs IGameManager already registered.
    /// </summary>
    private void Awake() {
        DefaultObject<IGameSceneConfig>.Value = this;

        PlanetSizesGenerator.CreateArrays(GalaxyController.GetCurrentGalaxy.BodyRadiusMinScale, GalaxyController.GetCurrentGalaxy.BodyRadiusMaxScale, GalaxyController.GetCurrentGalaxy.GravityRadiusMin, GalaxyController.GetCurrentGalaxy.GravityRadiusMax);

        DefaultObject<IGameManager>.Value.OnPlanetPassed += (planetPassed) => { 
            currentDecayStep = Mathf.Clamp(currentDecayStep-1, 0, GalaxyController.GetCurrentGalaxy.StepsToRadiusDecay);
        };
        currentDecayStep = GalaxyController.GetCurrentGalaxy.StepsToRadiusDecay;
    }
    
    /// <summary>
    /// Builds the asteroid field and then the start layout: two bodies and an inactive ship.
    /// </summary>
    private void Start() {
        DefaultObject<IGameManager>.Value.OnPreGameContinue += PreContinueGame;
        DefaultObject<IGameManager>.Value.OnGameContinue += OnContinueGame;
        DefaultObject<IGameManager>.Value.OnGameBegin += OnBeginGame;
        DefaultObject<IGameManager>.Value.OnGameClose += GameClose; 

        AsteroidField.SpawnAsteroidField();
        
        CreateNewGalaxyBodyState(false);
    }
    
    /// <summary>
    /// Removes the four handlers added in Start.
    /// </summary>
    private void OnDestroy() {
        DefaultObject<IGameManager>.Value.OnPreGameContinue -= PreContinueGame;
        DefaultObject<IGameManager>.Value.OnGameContinue -= OnContinueGame;
        DefaultObject<IGameManager>.Value.OnGameBegin -= OnBeginGame;
        DefaultObject<IGameManager>.Value.OnGameClose -= GameClose; 
    }

    private void OnBeginGame() {
        CreateNewShip(_galaxyBodies[0],false,true);
    }

    private void PreContinueGame() {

    }
    
    /// <summary>
    /// Clears body 0's satellites and help zone, puts a fresh active ship on it and redraws the
    /// help zones.
    /// </summary>
    private void OnContinueGame() {
        _galaxyBodies[0].DeactivateSatellites();
        _galaxyBodies[0].DestroyHelpZone();
        CreateNewShip(_galaxyBodies[0],false,true);
        DrawHelpZone();
    }

    private void GameClose() {
        FullReset();
    }

    /// <summary>
    /// The list is cleared in the completion callback passed to ForEach after hiding the bodies;
    /// counters, markers and the bonus ship are then reset and the start layout rebuilt.
    /// </summary>
    public void FullReset() {
        _galaxyBodies.ForEach(u => u.HideBody(), () => {
            _galaxyBodies.Clear();
        });
        currentDecayStep = GalaxyController.GetCurrentGalaxy.StepsToRadiusDecay;
        if (_bestScoreGO) {
            GameObject.Destroy(_bestScoreGO.gameObject);
        }
        if (_lastScoreGO) {
            GameObject.Destroy(_lastScoreGO.gameObject);
        }

        if (_bonusShip) {
            GameObject.Destroy(_bonusShip.gameObject);
        }
        
        _showBestScore = false;
        
        CreateNewGalaxyBodyState(false);
    }
}
