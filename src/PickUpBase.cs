/*
 * Base pooled pickup that spins its graphics and shadow. When a collider whose tag contains
 * "Player" enters its trigger, it moves toward that collider each frame and, within 0.5 units,
 * plays its sound and deactivates. Default scale and colours are captured in Awake and restored on
 * enable and disable, so a reused instance starts clean. MoveToPosition tweens it to a destination
 * with a pop-in scale while its colliders stay off. Subclasses extend the virtual hooks.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class PickUpBase : UnityPoolObject
{
    [SerializeField]
    protected SpriteRenderer _graphics;

    [SerializeField]
    protected SpriteRenderer _shadow;

    [SerializeField]
    protected AudioClip _pickUpClip;

    [SerializeField]
    protected bool _isRotate = true;

    public Vector2 MoveDestPos => _moveDestPosition;

    protected bool _pickedUp;
    protected bool _collecting;
    protected Transform _target;

    protected float _rotatingSpeed = 0.5f;

    protected Vector3 _defaultScale;
    protected Color _defaultGraphicsColor;
    protected Color _defaultShadowColor;

    private Vector2 _moveDestPosition;

    protected virtual void Awake()
    {
        _defaultScale = transform.localScale;
        _defaultGraphicsColor = _graphics.color;
        _defaultShadowColor = _shadow.color;
        // Spin direction is chosen once per instance, giving 0.5 degrees per frame either way.
        _rotatingSpeed = UnityEngine.Random.value > 0.5f ? -_rotatingSpeed : _rotatingSpeed;
    }

    protected virtual void OnEnable()
    {
        transform.localScale = _defaultScale;
        _graphics.color = _defaultGraphicsColor;
        _shadow.color = _defaultShadowColor;
    }

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
        if (_isRotate)
        {
            _graphics.transform.Rotate(0, 0, _rotatingSpeed);
            _shadow.transform.Rotate(0, 0, _rotatingSpeed);
        }

        if (_collecting && _target)
        {
            // At 60 frames per second the factor is about 0.17, closing roughly a sixth of the
            // remaining gap each frame.
            transform.position = Vector2.Lerp(transform.position, _target.position, 10.0f * Time.deltaTime);

            // Update keeps calling PickUp until deactivation; the _pickedUp guard limits it to one
            // sound.
            if (Vector2.Distance(transform.position, _target.position) < 0.5f)
                PickUp();
        }
    }

    protected virtual void OnDisable()
    {
        // The second argument completes the running tweens before the defaults are reset.
        DOTween.Kill(transform, true);
        DOTween.Kill(_graphics, true);
        DOTween.Kill(_shadow, true);
        transform.localScale = _defaultScale;
        _graphics.color = _defaultGraphicsColor;
        _shadow.color = _defaultShadowColor;
    }

    protected virtual void OnDestroy()
    {
    }

    public virtual void OnTriggerEnter2D(Collider2D other)
    {
        // Substring match, so any tag containing "Player" triggers collection.
        if (other.tag.Contains("Player"))
        {
            if (_collecting) return;
            Magnetize(other.transform);
        }
    }

    protected virtual void PickUp()
    {
        if (_pickedUp)
            return;

        _pickedUp = true;
        AudioController.PlaySound(_pickUpClip, 0.05f);

        Deactivate(true);
    }

    protected virtual void Magnetize(Transform target)
    {
        if (_collecting) return;
        _target = target;
        _collecting = true;
    }

    public void DeactivateShadow()
    {
        _shadow.gameObject.SetActive(false);
    }

    public void MoveToPosition(Vector3 startPoint, Vector3 destPoint)
    {
        DeactivateColliders();

        _moveDestPosition = destPoint;
        transform.localScale = Vector3.zero;
        transform.position = startPoint;

        // Grows from zero to 1.5 times the default scale over 0.15 s, then settles back over 0.15
        // s, while the 0.3 s move runs.
        transform.DOScale(_defaultScale * 1.5f, 0.15f).OnComplete(() =>
        {
            transform.DOScale(_defaultScale, 0.15f);
        });
        transform.DOMove(destPoint, 0.3f).OnComplete(() =>
        {
            // Colliders return only on arrival, so the pickup cannot be collected in flight.
            ActivateColliders();
        });
    }

    public void DeactivateColliders()
    {
        GetComponents<Collider2D>().ForEach(c => c.enabled = false);
    }

    public void ActivateColliders()
    {
        GetComponents<Collider2D>().ForEach(c => c.enabled = true);
    }

    public virtual void Deactivate(bool useTween)
    {
        // The flag is ignored here and both overloads reset the same state.
        Deactivate();
    }

    public virtual void Deactivate()
    {
        // Clears the collect state so the next magnetize and pickup work.
        _target = null;
        _collecting = false;
        _pickedUp = false;
    }
}
