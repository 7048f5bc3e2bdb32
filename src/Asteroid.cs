/*
 * Controls one asteroid. Awake and each AsteroidField.Reshaffle event pick a random sprite, scale,
 * spin direction and rotation, resize the trigger collider to match, and reactivate the object.
 * Update spins the graphics and shadow every frame. A trigger hit from an object tagged Player
 * plays a sound, spawns an explosion and hides the asteroid until the next reshuffle.
 */
using UnityEngine;

public class Asteroid : MonoBehaviour
{
    [SerializeField] private SpriteRenderer _parent;
    [SerializeField] private SpriteRenderer _graphics;
    [SerializeField] private SpriteRenderer _shadow;
    [SerializeField] private AudioClip _deathClip;
    [SerializeField] private Sprite[] _asteroids;

    private BoxCollider2D _collider;

    private float _dir;

    private void Awake()
    {
        // The collider is added in code, so Reshaffle can assume _collider exists even on the
        // first call from Awake.
        _collider = gameObject.AddComponent<BoxCollider2D>();
        Reshaffle();
        AsteroidField.Reshaffle += Reshaffle;
    }

    private void OnDestroy()
    {
        AsteroidField.Reshaffle -= Reshaffle;
    }

    private void Reshaffle()
    {
        _parent.sprite = _asteroids[Random.Range(0, _asteroids.Length)];
        _graphics.sprite = _parent.sprite;
        _shadow.sprite = _parent.sprite;

        // The random factor of 0.75–1.25 is divided by 1.4, giving a uniform scale of about 0.54
        // to 0.89.
        transform.localScale = Vector3.one * Random.Range(0.75f, 1.25f) / 1.4f;

        // Random.value times ±0.5 gives a spin of -0.5 to 0.5 degrees per frame, applied to both
        // graphics and shadow in Update.
        _dir = Random.value * (Random.value > 0.5f ? 0.5f : -0.5f);

        _graphics.transform.rotation = Quaternion.Euler(Vector3.forward * Random.Range(0, 360));
        _shadow.transform.rotation = _graphics.transform.rotation;

        _collider.isTrigger = true;
        // The collider is sized from the sprite's local bounds (the transform scales it), so it
        // has to be set after the sprite is picked.
        _collider.size = _parent.sprite.bounds.size;

        // This brings back an asteroid that a player hit had deactivated.
        gameObject.SetActive(true);
    }
    private void Update()
    {
        _graphics.transform.Rotate(0, 0, _dir);
        _shadow.transform.Rotate(0, 0, _dir);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag == "Player")
        {
            AudioController.PlaySound(_deathClip, 0.05f);
            ResourcesHolder.GetGameItem("Explosion", transform.position, transform.rotation);
            gameObject.SetActive(false);
        }
    }
}
