/*
 * Pooled circular body with a trigger gravity field, a trigger body collider, orbit sprites,
 * orbiting satellites, collectible stars and wedge-shaped help zones. Init must run after the
 * instance is taken from a pool: it places the body, takes its properties from GalaxyController,
 * creates the colliders on first use, and sizes them through BodyScale and GravityRadius. While a
 * collider whose tag contains "Player" is inside the triggers, the orbit sprites use the active
 * graphic and the help zones are shown. Deactivate marks the body so that the next camera
 * movement-complete event shrinks it and calls HideBody. HideBody lets a subclass push the body
 * back to its pool and then raises OnBodyHide. OnDisable removes stars, tweens and help zones so
 * that a reused instance holds none from its previous use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Shapes2D;
using UnityEngine;
using Random = UnityEngine.Random;

public class GalaxyBodyBase : UnityPoolObject
{
    /// <summary>
    /// Starts with an empty handler, so invoking it never finds a null delegate; it is raised after
    /// OnHideBody.
    /// </summary>
    public event Action OnBodyHide = delegate { };
    
    #region Custom Inspector Variables
    [SerializeField] protected Transform _body;
    [SerializeField] protected SpriteRenderer _bodyRenderer;
    
    [SerializeField] protected Transform _fieldIndicator;
    [SerializeField] protected SpriteRenderer _bodyShadow;
    [SerializeField] protected Shape _helpZone;
    
    [SerializeField] protected Sprite _activeOrbitGraphic;
    [SerializeField] protected Sprite _inactiveOrbitGraphic;
    [SerializeField] protected SpriteRenderer[] _orbitGraphics;
    
    /// <summary>
    /// Parallel to _satellitesDir: entry i sets the orbit direction of satellite i in Update, so
    /// that array needs at least as many entries as this one.
    /// </summary>
    [SerializeField] SpriteRenderer[] _satellites;
    [SerializeField] int[] _satellitesDir;
    
    #endregion
    
    /// <summary>
    /// Copies of the values last passed to Init; unlike GravityRadius and BodyScale, they are not
    /// read back from the collider or the transform.
    /// </summary>
    public float GravityR, BodyR;
    
    protected bool _spawnStars;
    protected bool _firstInGalaxy;
    
    protected GalaxiesProperties.GalaxyBody _bodyProperties;
    protected CircleCollider2D _fieldCollider;
    protected CircleCollider2D _bodyCollider;

    protected List<Star> _stars;
    protected List<Star> _bigStars;
    
    List<HelpZone> _helpZones;

    protected bool _isDeactivated;
    
    /// <summary>
    /// One pulse direction shared by all help zones in LightHelpZoneForTutorial, flipped at alpha
    /// 0.5 and 1.
    /// </summary>
    int sign = 1;
    
    int _satellitesCount;

    #region Properties

    public bool IsPlanet => _bodyProperties.IsPlanet;
    
    public virtual float Gravity =>  0.075f;
    
    /// <summary>
    /// Counts only active stars; _stars also keeps inactive ones for reuse by GetInactiveStar.
    /// </summary>
    public int ActiveStarsCount => _stars.Count(s => s.gameObject.activeSelf);
    
    
    
    /// <summary>
    /// The getter reads the field collider, so it is valid only after Init has created it. The
    /// setter gives the indicator a scale equal to the diameter: radius 3 sets collider radius 3
    /// and indicator scale 6.
    /// </summary>
    public float GravityRadius
    {
        get => _fieldCollider.radius;
        set
        {
            _fieldIndicator.localScale = Vector3.one * value * 2;
            _fieldCollider.radius = value;
        }
    }
    public float BodyScale
    {
        // Scale is uniform, so only x is read.
        get => _body.transform.localScale.x;
        set => _body.transform.localScale = Vector3.one * value;
    }
    
    /// <summary>
    /// For a uniform scale s, the vector magnitude is about 1.732·s, so scale 1 and radius 0.5 give
    /// about 0.866.
    /// </summary>
    public float BodyColliderActualSize => _bodyCollider.transform.localScale.magnitude * _bodyCollider.radius;
    

    /// <summary>
    /// Half the sprite width times the scale: size.x 2 at scale 1.5 gives 1.5.
    /// </summary>
    public float BodyRadius => _bodyRenderer.size.x * BodyScale / 2;
    /// <summary>
    /// Midway between the body surface and the field edge: BodyRadius 1 and GravityRadius 3 give 2.
    /// </summary>
    public float CenterOrbit => BodyRadius + (GravityRadius - BodyRadius) / 2;
    
    #endregion
    
    /// <summary>
    /// Turns off both triggers and sets the flag that ScaleToZero checks; nothing shrinks until the
    /// camera raises its movement-complete event.
    /// </summary>
    public void Deactivate()
    {
        _fieldCollider.enabled = false;
        _bodyCollider.enabled = false;
        _isDeactivated = true;
    }
    
    #region Mono
    
    protected virtual void Awake()
    {
        _stars = new List<Star>();
        _bigStars = new List<Star>();
        
        _helpZones = new List<HelpZone>();
    }
    
    protected virtual void OnEnable()
    {
        GameSceneCamera.OnMovementComplete += ScaleToZero;
    }

    protected virtual void OnDisable()
    {
        GameSceneCamera.OnMovementComplete -= ScaleToZero;

        HideStars();
        
        // Kills tweens on this transform without completing them, so a pending scale-to-zero does
        // not call HideBody on a disabled body.
        DOTween.Kill(transform, false);

        DestroyHelpZone();
    }

    /// <summary>
    /// Each active satellite circles the body's position at 100 degrees per second. The sign of its
    /// _satellitesDir entry flips the rotation axis.
    /// </summary>
    protected virtual void Update()
    {
        for (int i = 0; i < _satellites.Length; i++) 
            if (_satellites[i].gameObject.activeSelf) 
                _satellites[i].transform.RotateAround(transform.position, Vector3.forward * _satellitesDir[i], 100 * Time.deltaTime);
    }

    #endregion

    #region Main

    /// <summary>
    /// Order matters. The colliders must exist before the BodyScale and GravityRadius setters run,
    /// and GravityRadius must be set before ActivateSatellite reads it. Scale is reset to one
    /// because ScaleToZero leaves pooled bodies at zero.
    /// </summary>
    public virtual void Init(bool spawnStars, bool firstInNewGalaxy, Vector3 pos, Quaternion rotation, Transform parent, float bodyScale, float gravityRadius, bool isForkBody = false)
    {
        transform.localScale = Vector3.one;
        transform.position = pos;
        transform.rotation = rotation;
        transform.SetParent(parent);

        if (isForkBody)
        {
            _bodyProperties = GalaxyController.GetGalaxyBodyForFork;
            _bodyRenderer.sprite = _bodyProperties.Graphics;
            _bodyShadow.sprite = _bodyRenderer.sprite;
        }
        else
        {
            _bodyProperties = GalaxyController.GetNextGalaxyBody;
            _bodyRenderer.sprite = _bodyProperties.Graphics;
            _bodyShadow.sprite = _bodyRenderer.sprite;
        }
        
        SetInactiveOrbitGraphics();

        // Colliders are added once per instance and kept through pooling, so the 90% reduction of
        // the body radius happens only at creation and does not compound on reuse.
        if (_fieldCollider == null)
        {
            _fieldCollider = gameObject.AddComponent<CircleCollider2D>();
        }
        if (_bodyCollider == null)
        {
            _bodyCollider = _body.gameObject.AddComponent<CircleCollider2D>();
            _bodyCollider.radius *= 0.9f;
        }

        _fieldCollider.enabled = true;
        _bodyCollider.enabled = true;
        
        _fieldCollider.isTrigger = true;
        _bodyCollider.isTrigger = true;

        BodyR = bodyScale;
        GravityR = gravityRadius;
        
        BodyScale = bodyScale;
        GravityRadius = gravityRadius;

        _isDeactivated = false;
        _spawnStars = spawnStars;
        _firstInGalaxy = firstInNewGalaxy;

        if (spawnStars && firstInNewGalaxy)
        {
            SpawnBigStars();
        }
        
        if (!isForkBody)
        {
            ActivateSatellite();
        }
    }

    /// <summary>
    /// Spacing uses the full slot count, not the active count. With 4 slots, 2 requested and a
    /// random start of 30°, satellites sit at 30° and 120° from transform.up, on the field edge.
    /// </summary>
    void ActivateSatellite()
    {
        _satellitesCount = GalaxyController.GetSatellitsOnPlanetCount;
        
        float startAngle = UnityEngine.Random.value * 360f;
        float dist = GravityRadius;
        float angle = 360f / this._satellites.Length;

        for (int i = 0; i < _satellites.Length; i++) {
            if (i < _satellitesCount)
            {
                _satellites[i].sprite = ResourcesHolder.GetGalaxiesProperties().GetSatellite();
                _satellites[i].transform.position = transform.position + transform.up.Rotate(startAngle + angle * i) * dist;
                _satellites[i].gameObject.SetActive(true);
            }
            else
            {
                _satellites[i].gameObject.SetActive(false);
            }
        }
    }

    public void DeactivateSatellites()
    {
        for (int i = 0; i < _satellites.Length; i++)
        {
            _satellites[i].gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Each call moves every zone's Alpha by 0.01 within 0.5–1. A new zone's Alpha is 0, so the
    /// first call sets sign to 1 and clamps 0.01 up to 0.5. This tracks the separate Alpha field,
    /// not the renderer's current alpha.
    /// </summary>
    public void LightHelpZoneForTutorial()
    {
        for (int i = 0; i < _helpZones.Count; i++)
        {
            if (_helpZones[i].Alpha <= 0.5f)
            {
                sign = 1;
            }
            if(_helpZones[i].Alpha >= 1f)
            {
                sign = -1;
            }
            
            _helpZones[i].Alpha = Mathf.Clamp(_helpZones[i].Alpha + 0.01f * sign, 0.5f, 1f);
            _helpZones[i].Renderer.color = new Color(1, 1, 1, _helpZones[i].Alpha);
        }
    }
    
    public void TryLightHelpZone(Vector3 pos)
    {
        for (int i = 0; i < _helpZones.Count; i++)
        {
            // Fades in up to 0.5 first. Only after reaching 0.45 does it react to the ship's
            // angle: the arc spans startAngle degrees counterclockwise from Direction.
            if (_helpZones[i].Renderer.color.a < 0.45f)
            {
                _helpZones[i].Renderer.color = new Color(1, 1, 1, Mathf.Clamp(_helpZones[i].Renderer.color.a + 0.05f, 0, 0.5f));
            }
            else
            {
                // A negative signed angle means the ship's direction lies counterclockwise of
                // Direction. Together with an angle below the arc width, that puts the ship inside
                // the wedge, which brightens by 0.1 up to 1. Anywhere else dims by 0.05, never
                // below 0.5.
                if (Vector2.SignedAngle(pos - transform.position, _helpZones[i].Direction) < 0)
                {
                    if (Vector2.Angle(pos - transform.position, _helpZones[i].Direction) < _helpZones[i].Shape.settings.startAngle)
                    {
                        _helpZones[i].Renderer.color = new Color(1, 1, 1, Mathf.Clamp(_helpZones[i].Renderer.color.a + 0.1f, 0.5f, 1f));
                        continue;
                    }
                }
                                
                _helpZones[i].Renderer.color = new Color(1, 1, 1, Mathf.Clamp(_helpZones[i].Renderer.color.a - 0.05f, 0.5f, 1));
            }
        }
    }

    /// <summary>
    /// Each wedge edge is the midpoint of two tangent points on this body. The inner edge uses body
    /// radius against target field radius and field radius against target body radius. The outer
    /// edge uses both of this body's radii against the target field. The ship's ClockwiseDir picks
    /// the side.
    /// </summary>
    public void DrawHelpZone(GalaxyBodyBase target, float innerCoef = 1f, float outerCoef = 1f)
    {
        bool clockwiseDir = DefaultObject<Ship>.Value.ClockwiseDir;
        int dirSign = clockwiseDir ? 1 : -1;
        
        float dist = Vector2.Distance(transform.position, target.transform.position);
        Vector2 toTarget = target.transform.position.ToVector2() - transform.position.ToVector2();

        Vector2 innerTangent1 = GetInnerTangent(BodyRadius, target.GravityRadius * innerCoef, dist, dirSign, toTarget);
        Vector2 innerTangent2 = GetInnerTangent(GravityRadius, target.BodyRadius * innerCoef, dist, dirSign, toTarget);
        Vector2 resultInnerTangent = Vector2.Lerp(innerTangent1, innerTangent2, 0.5f);
        
        Vector2 outerTangent1 = GetOuterTangent(BodyRadius, target.GravityRadius * outerCoef, dist, dirSign, toTarget);
        Vector2 outerTangent2 = GetOuterTangent(GravityRadius, target.GravityRadius * outerCoef, dist, dirSign, toTarget);
        Vector2 resultOuterTangent = Vector2.Lerp(outerTangent1, outerTangent2, 0.5f);

        AddNewHelpZone(resultInnerTangent, resultOuterTangent, clockwiseDir, Color.white);
    }

    /// <summary>
    /// Works like DrawHelpZone, but the target is a bare point with one radius used for all four
    /// tangent computations.
    /// </summary>
    public void DrawTutorialHelpZone(Vector3 targetPos, float targetRadius, float innerCoef = 1f, float outerCoef = 1f)
    {
        bool clockwiseDir = DefaultObject<Ship>.Value.ClockwiseDir;
        int dirSign = clockwiseDir ? 1 : -1;
        
        float dist = Vector2.Distance(transform.position, targetPos);
        Vector2 toTarget = targetPos.ToVector2() - transform.position.ToVector2();

        Vector2 innerTangent1 = GetInnerTangent(BodyRadius, targetRadius * innerCoef, dist, dirSign, toTarget);
        Vector2 innerTangent2 = GetInnerTangent(GravityRadius, targetRadius * innerCoef, dist, dirSign, toTarget);
        Vector2 resultInnerTangent = Vector2.Lerp(innerTangent1, innerTangent2, 0.5f);
        
        Vector2 outerTangent1 = GetOuterTangent(BodyRadius, targetRadius * outerCoef, dist, dirSign, toTarget);
        Vector2 outerTangent2 = GetOuterTangent(GravityRadius, targetRadius * outerCoef, dist, dirSign, toTarget);
        Vector2 resultOuterTangent = Vector2.Lerp(outerTangent1, outerTangent2, 0.5f);

        AddNewHelpZone(resultInnerTangent, resultOuterTangent, clockwiseDir, Color.white);
    }

    /// <summary>
    /// acos((r+R)/d), in degrees, is the angle at this centre between the target line and an inner
    /// tangent point. For r=1, R=1, d=4: acos(0.5)=60°. The clamp keeps acos defined when the
    /// circles overlap, giving 0°.
    /// </summary>
    Vector2 GetInnerTangent(float radius, float targetRadius, float dist, int dirSign, Vector2 toTarget)
    {
        float angle = 180f * Mathf.Acos(Mathf.Clamp((radius + targetRadius) / dist, -1f, 1f)) / Mathf.PI;
        return transform.position.ToVector2() + (toTarget.Rotate(dirSign * angle)).normalized * radius;
    }
    
    /// <summary>
    /// Gives the outer tangent angle. When this circle is smaller, the supplement is used: r=1,
    /// R=3, d=4 gives acos(0.5)=60°, so 120°.
    /// </summary>
    Vector2 GetOuterTangent(float radius, float targetRadius, float dist, int dirSign, Vector2 toTarget)
    {
        float angle = 180f * Mathf.Acos(Mathf.Abs(radius - targetRadius) / dist) / Mathf.PI;

        if (radius < targetRadius)
        {
            angle = 180f - angle;
        }
        return transform.position.ToVector2() + (toTarget.Rotate(dirSign * angle)).normalized * radius;
    }

    /// <summary>
    /// The zone is parented to the field indicator and so scales with it. Its arc width is the
    /// angle between the two tangent points as seen from the centre. The fill starts fully
    /// transparent for TryLightHelpZone to fade in, and the outline uses outlineA.
    /// </summary>
    void AddNewHelpZone(Vector2 innerTangent, Vector2 outerTangent, bool clockwiseDir, Color32 color,
        byte spriteA = 200, byte outlineA = 100, int sortOrder = 1)
    {
        Shape newHelpZone = Instantiate(_helpZone, _fieldIndicator);
        
        newHelpZone.settings.startAngle =
            Vector2.Angle(innerTangent - transform.position.ToVector2(), outerTangent - transform.position.ToVector2());

        SpriteRenderer renderer = newHelpZone.GetComponent<SpriteRenderer>();
        color.a = 0;
        renderer.color = color;
        color.a = outlineA;
        newHelpZone.settings.outlineColor = color;
        renderer.sortingOrder = sortOrder;

        HelpZone helpZone = new HelpZone()
        {
            Shape = newHelpZone,
            Renderer = renderer,
        };

        // The wedge's local right axis is turned toward the inner tangent for clockwise travel, or
        // the outer one otherwise. That same vector is stored as Direction, from which
        // TryLightHelpZone measures the arc.
        if (clockwiseDir)
        {
            helpZone.Direction = innerTangent - transform.position.ToVector2();
            newHelpZone.transform.Rotate(Vector3.forward, Vector2.SignedAngle(newHelpZone.transform.right, (innerTangent - transform.position.ToVector2())));
        }
        else
        {
            helpZone.Direction = outerTangent - transform.position.ToVector2();
            newHelpZone.transform.Rotate(Vector3.forward, Vector2.SignedAngle(newHelpZone.transform.right, (outerTangent - transform.position.ToVector2())));
        }
        
        newHelpZone.gameObject.SetActive(true);

        _helpZones.Add(helpZone);
    }

    /// <summary>
    /// Called from the trigger callbacks; these only toggle the zones, while DestroyHelpZone
    /// removes them.
    /// </summary>
    void ActivateHelpZone()
    {
        _helpZones.ForEach(z => z.Renderer.gameObject.SetActive(true));
    }

    void DeactivateHelpZone()
    {
        _helpZones.ForEach(z => z.Renderer.gameObject.SetActive(false));
    }
    
    public void DestroyHelpZone()
    {
        _helpZones.ForEach(z => Destroy(z.Renderer.gameObject));
        _helpZones.Clear();
    }
    
    protected virtual void SpawnDefaultStars()
    {
        // One third of the way from CenterOrbit to the field edge: BodyRadius 1 and GravityRadius
        // 3 give 2 + 1/3 ≈ 2.33.
        float dist = CenterOrbit + (GravityRadius - CenterOrbit) / 3;
        Vector2 dir = transform.up * dist;

        // The integer Random.Range excludes its maximum, so 5 to 7 stars are spread evenly, each
        // moving out from the body centre.
        int count = Random.Range(5, 8);
        float angle = 360f / count;
        for (int i = 0; i < count; i++)
        {
            dir = (transform.up * dist).ToVector2().Rotate(angle * i);
            Star star = GetInactiveStar();
            star.MoveToPosition(transform.position, transform.position.ToVector2() + dir);
            star.transform.rotation = transform.rotation;
            star.gameObject.SetActive(true);
        }
    }
    
    public void SpawnDefaultStar(Vector2 pos)
    {
        Star star = GetInactiveStar();
        star.transform.position = pos;
        star.transform.rotation = transform.rotation;
        star.gameObject.SetActive(true);
    }

    /// <summary>
    /// Reuses the first inactive star. Otherwise it loads a new "Star" and registers it, so _stars
    /// only grows over the body's lifetime.
    /// </summary>
    Star GetInactiveStar()
    {
        for (int i = 0; i < _stars.Count; i++)
            if (!_stars[i].gameObject.activeSelf)
                return _stars[i];

        Star star = ResourcesHolder.GetGameItem<Star>("Star", transform).Init(this, 0, false);
        _stars.Add(star);
        return star;
    }
    
    /// <summary>
    /// Two big stars on the centre orbit at 90° and 270° from transform.up, initialised with -1 and
    /// 1. Unlike the small stars, they are destroyed in HideStars rather than reused.
    /// </summary>
    void SpawnBigStars()
    {
        float dist = CenterOrbit;
        Vector2 dir = transform.up * dist;

        for (int i = 0; i < 2; i++)
        {
            dir = (transform.up * dist).ToVector2().Rotate(180 * i + 90);
            _bigStars.Add(ResourcesHolder.GetGameItem<Star>("BigStar", 
                    transform.position.ToVector2() + dir, transform.rotation, transform)
                .Init(this, i == 0 ? -1 : 1, true));
        }
    }
    
    protected virtual void HideStars()
    {
        _stars.ForEach(s => s.Deactivate(false));
        _bigStars.ForEach(s => Destroy(s.gameObject));
        _bigStars.Clear();
    }
    
    void SetActiveOrbitGraphics()
    {
        _orbitGraphics.ForEach(v => { v.sprite = _activeOrbitGraphic; });
    }
    
    void SetInactiveOrbitGraphics()
    {
        _orbitGraphics.ForEach(v => { v.sprite = _inactiveOrbitGraphic; });
     
    }
    
    /// <summary>
    /// Only bodies flagged by Deactivate react; they shrink to zero over 0.5 s and then hide.
    /// </summary>
    void ScaleToZero()
    {
        if (_isDeactivated)
            transform.DOScale(Vector3.zero, 0.5f)
                .OnComplete(HideBody);
    }

    public void HideBody()
    {
        // Subclass pooling runs before listeners are told.
        OnHideBody();
        OnBodyHide?.Invoke();
    }

    protected virtual void OnHideBody()
    {
    }

    #endregion

    #region Unity Callbacks

    protected virtual void OnTriggerEnter2D(Collider2D other)
    {
        // Any tag containing "Player" as a substring matches.
        if (other.tag.Contains("Player"))
        {
            SetActiveOrbitGraphics();
            ActivateHelpZone();
        }
    }

    protected virtual void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag.Contains("Player"))
        {
            SetInactiveOrbitGraphics();
            DeactivateHelpZone();
        }
    }

    #endregion
    
    /// <summary>
    /// Alpha is used only by the tutorial pulse; Direction is the wedge edge from which the arc is
    /// measured.
    /// </summary>
    class HelpZone
    {
        public Shape Shape;
        public SpriteRenderer Renderer;
        public float Alpha;
        public Vector2 Direction;
    }
}
