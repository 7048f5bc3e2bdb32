/*
 * Keeps one asteroid field that is built once and then shown in front of the ship when asked.
 * SpawnAsteroidField must run first: it creates the object, reads the camera's view size, fills
 * the field with asteroid children at the origin and deactivates it. Enable then turns the whole
 * field to the ship's heading, moves it ahead of the ship and activates it. Each activation raises
 * the static Reshaffle event through OnEnable, and the game manager's close and continue events
 * hide the field again.
 */
using UnityEngine;

public class AsteroidField : MonoBehaviour
{
    public static event System.Action Reshaffle = () => { };

    private float _fieldHeight;
    private float _fieldWidthDelta;

    /// <summary>
    /// Single shared instance; Enable needs SpawnAsteroidField to have set it first.
    /// </summary>
    private static AsteroidField _asteroidField;

    public static void SpawnAsteroidField()
    {
        if (!_asteroidField)
        {
            var asteroidField = new GameObject("AsteroidField");
            asteroidField.AddComponent<AsteroidField>();

            _asteroidField = asteroidField.GetComponent<AsteroidField>();
            _asteroidField.Init();
        }
    }

    public static void Enable(Vector2 shipPos, Vector2 shipDir)
    {
        _asteroidField.Replace(shipPos, shipDir);
    }

    private void Awake()
    {
        DefaultObject<IGameManager>.Value.OnGameClose += HideField;
        DefaultObject<IGameManager>.Value.OnGameContinue += HideField;
    }

    private void OnEnable()
    {
        Reshaffle();
    }

    private void OnDestroy()
    {
        DefaultObject<IGameManager>.Value.OnGameClose -= HideField;
        DefaultObject<IGameManager>.Value.OnGameContinue -= HideField;
    }

    private void Init()
    {
        _fieldHeight = DefaultObject<GameSceneCamera>.Value.GetHeight();
        // A quarter of the screen width is the spacing between main asteroids; with a width of 20
        // each step is 5 units.
        _fieldWidthDelta = DefaultObject<GameSceneCamera>.Value.GetWidth() / 4;

        transform.position = Vector3.zero;
        GenerateField();
        gameObject.SetActive(false);
    }

    private void Replace(Vector2 shipPos, Vector2 shipDir)
    {
        // Turning the field's right axis to the heading makes the row of main asteroids run along
        // the ship's path.
        transform.right = shipDir;
        // Places the field one screen height ahead of the ship along its heading.
        transform.position = shipPos + shipDir.normalized * _fieldHeight;
        gameObject.SetActive(true);
    }

    private void GenerateField()
    {
        // Four main asteroids get 10 + 2i scattered neighbours each (10, 12, 14, 16), so this loop
        // makes 56 asteroids; the two extra main ones below bring the total to 58.
        for (var i = 0; i < 4; i++)
        {
            var mainAsteroid = ResourcesHolder.GetGameItem("Asteroid", GetMainAsteroidPosition(i),
                DefaultObject<GameSceneCamera>.Value.GetRotation(), transform);
            for (var j = 0; j < 10 + 2 * i; j++)
            {
                ResourcesHolder.GetGameItem("Asteroid",
                    GetRandomAsteroidPosition(mainAsteroid.position, mainAsteroid.up, _fieldHeight / 2,
                        _fieldWidthDelta / 2),
                    DefaultObject<GameSceneCamera>.Value.GetRotation(), transform);
            }
        }

        ResourcesHolder.GetGameItem("Asteroid", GetMainAsteroidPosition(4),
            DefaultObject<GameSceneCamera>.Value.GetRotation(), transform);
        ResourcesHolder.GetGameItem("Asteroid", GetMainAsteroidPosition(5),
            DefaultObject<GameSceneCamera>.Value.GetRotation(), transform);
    }

    private Vector2 GetMainAsteroidPosition(int fieldPart)
    {
        // Main asteroid i sits i spacing steps along the field's right axis, so with a spacing of
        // 5 the six main ones lie at 0, 5, 10, 15, 20 and 25.
        return transform.right * _fieldWidthDelta * fieldPart;
    }

    private Vector2 GetRandomAsteroidPosition(Vector2 startPos, Vector2 dir, float height, float width)
    {
        // The x offset is dir.x plus a random value within plus or minus width, while the y offset
        // is dir.y scaled by a random value within plus or minus height.
        return startPos + new Vector2(dir.x + Random.Range(-width, width), dir.y * Random.Range(-height, height));
    }

    private void HideField()
    {
        gameObject.SetActive(false);
    }
}
