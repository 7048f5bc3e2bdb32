/*
 * Pulsar body: a 90% body scale, a negative Gravity value, a body and shadow that spin together,
 * no default stars, and return to the pulsar pool when hidden.
 */
using DG.Tweening;
using UnityEngine;

public class GalaxyPulsar : GalaxyBodyBase
{
    /// <summary>
    /// Opposite sign and twice the magnitude of the base value.
    /// </summary>
    public override float Gravity => -0.15f;
    
    private float _rotatingSpeed = 0.5f;

    public override void Init(bool spawnStars, bool firstInNewGalaxy, Vector3 pos, Quaternion rotation, Transform parent, float bodyScale, float gravityRadius, bool isForkBody = false)
    {
        base.Init(spawnStars, firstInNewGalaxy, pos, rotation, parent, bodyScale * 0.9f, gravityRadius, isForkBody);
        
        // Keeps the shadow at the reduced body scale.
        _bodyShadow.transform.localScale = _body.localScale;
    }

    protected override void Update()
    {
        base.Update();
        // Rotates 0.5° per frame, not scaled by deltaTime.
        _body.Rotate(0, 0, _rotatingSpeed);
        _bodyShadow.transform.Rotate(0, 0, _rotatingSpeed);
    }
    
    protected override void SpawnDefaultStars()
    {
    }

    protected override void OnHideBody()
    {
        UnityPoolManager.Instance.Push(ePoolObject.Pulsar, this);
    }
}
