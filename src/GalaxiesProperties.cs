/*
 * Editor-created asset holding per-galaxy settings and the pools of asteroid, pulsar and satellite
 * art. The three getters pick a random entry while avoiding the one returned last time, keeping
 * that last index in private fields that Unity does not serialize, so they last only while the
 * asset is loaded and are shared by all callers. The nested body types present planets, asteroids
 * and pulsars through one abstract GalaxyBody shape, and OnValidate keeps planet numbers
 * consecutive across galaxies.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "GravityGlide/Galaxies Properties", fileName = "GalaxiesProperties")]
public class GalaxiesProperties : ScriptableObject {

    public Galaxy[] Galaxies;
    public Asteroid[] Asteroids;
    public Pulsar[] Pulsars;
    public Sprite[] Satellites;

    private int _lastAsteroidIndex;
    private int _lastPulsarIndex;
    private int _lastSatelliteIndex;

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so the roll is 0 to Length-1, and at least
    /// one entry is needed because index 0 is read otherwise. On a repeat the index moves to a
    /// neighbour: with four entries and last index 2, a roll of 2 becomes 1 or 3 by coin flip,
    /// while a repeat of 3 becomes 2.
    /// </summary>
    public Asteroid GetAsteroid() {
        int asteroidIndex = Random.Range(0, Asteroids.Length);

        // The last index starts at 0, so a first roll of 0 is moved to 1. A single entry has no
        // neighbour and is always returned.
        if (asteroidIndex == _lastAsteroidIndex && Asteroids.Length > 1) {
            if (asteroidIndex == 0) {
                asteroidIndex++;
            } else if (asteroidIndex == Asteroids.Length - 1) {
                asteroidIndex--;
            }
            else if (Random.value > 0.5f) {
                asteroidIndex++;
            }
            else {
                asteroidIndex--;
            }
        }

        _lastAsteroidIndex = asteroidIndex;
        return Asteroids[_lastAsteroidIndex];
    }

    /// <summary>
    /// Same neighbour-shift scheme as GetAsteroid, tracked separately in _lastPulsarIndex.
    /// </summary>
    public Pulsar GetPulsar() {
        int pulsarIndex = Random.Range(0, Pulsars.Length);

        if (pulsarIndex == _lastPulsarIndex && Pulsars.Length > 1) {
            if (pulsarIndex == 0) {
                pulsarIndex++;
            } else if (pulsarIndex == Pulsars.Length - 1) {
                pulsarIndex--;
            }
            else if (Random.value > 0.5f) {
                pulsarIndex++;
            }
            else {
                pulsarIndex--;
            }
        }

        _lastPulsarIndex = pulsarIndex;
        return Pulsars[_lastPulsarIndex];
    }

    /// <summary>
    /// Same scheme again for satellite sprites, with its own last index.
    /// </summary>
    public Sprite GetSatellite() {
        int satelliteIndex = Random.Range(0, Satellites.Length);

        if (satelliteIndex == _lastSatelliteIndex && Satellites.Length > 1) {
            if (satelliteIndex == 0) {
                satelliteIndex++;
            } else if (satelliteIndex == Satellites.Length - 1) {
                satelliteIndex--;
            }
            else if (Random.value > 0.5f) {
                satelliteIndex++;
            }
            else {
                satelliteIndex--;
            }
        }

        _lastSatelliteIndex = satelliteIndex;
        return Satellites[_lastSatelliteIndex];
    }

    /// <summary>
    /// Runs in the editor when the asset changes and numbers every planet in array order across all
    /// galaxies: galaxies with three and two planets get numbers 0-2 and 3-4.
    /// </summary>
    private void OnValidate() {
        int number = 0;
        for (int i = 0; i < Galaxies.Length; i++) {
            for (int j = 0; j < Galaxies[i].Planets.Length; j++) {
                Galaxies[i].Planets[j].Number = number;
                number++;
            }
        }
    }

    [System.Serializable]
    public class Galaxy {
        public Sprite GalaxyBackground;
        public Sprite GalaxyImage;
        public string GalaxyName;
        public int AsteroidsBetweenPlanets;
        public Planet[] Planets;
        public float GravityRadiusMin = 2f;
        public float GravityRadiusMax = 2.6f;
        public float BodyRadiusMinScale = 0.5f;
        public float BodyRadiusMaxScale = 0.7f;
        public int StepsToRadiusDecay = 3;
    }

    [System.Serializable]
    public class Planet : GalaxyBody {
        public Sprite PlanetImage;
        public Sprite PlanetCapImage;
        /// <summary>
        /// Holds the planet's global position across galaxies; any hand-edited value is overwritten
        /// by OnValidate.
        /// </summary>
        public int Number;

        public override bool IsPlanet => true;
        public override ePoolObject PoolName => ePoolObject.Planet;
        public override Sprite Graphics => PlanetImage;
        public override Sprite CapGraphics => PlanetCapImage;
        public override int GetNumber => Number;
    }

    [System.Serializable]
    public class Asteroid : GalaxyBody {
        public Sprite GraphicsSprite;

        public override bool IsPlanet => false;
        public override ePoolObject PoolName => ePoolObject.Asteroid;
        public override Sprite Graphics => GraphicsSprite;
        /// <summary>
        /// No cap sprite and a fixed number of 0 set asteroids apart from planets.
        /// </summary>
        public override Sprite CapGraphics => null;
        public override int GetNumber => 0;
    }

    [System.Serializable]
    public class Pulsar : GalaxyBody {
        public Sprite GraphicsSprite;

        public override bool IsPlanet => false;
        public override ePoolObject PoolName => ePoolObject.Pulsar;
        public override Sprite Graphics => GraphicsSprite;
        public override Sprite CapGraphics => null;
        public override int GetNumber => 0;
    }


    /// <summary>
    /// Common shape that lets callers handle planets, asteroids and pulsars alike, choosing the
    /// pool by PoolName and the sprites by Graphics and CapGraphics.
    /// </summary>
    [System.Serializable]
    public abstract class GalaxyBody {
        public abstract bool IsPlanet { get; }
        public abstract ePoolObject PoolName { get; }
        public abstract Sprite Graphics { get; }
        public abstract Sprite CapGraphics { get; }
        public abstract int GetNumber { get; }
    }
}
