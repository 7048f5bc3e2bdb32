/*
 * Moves one pooled cloud with DOTween from a start point to a destination at a speed-based rate.
 * Meanwhile its scale grows to about 500, then pulses between roughly 400 and 500. On arrival the
 * cloud deactivates itself and passes itself to the callback, which the emitter uses to re-queue
 * it.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class CloudsParticle : MonoBehaviour
{
    [Range(1, 10)]
    [SerializeField] private int _cloudLayerId;
    [SerializeField] private MeshRenderer _cloud;

    [Range(1, 10)]
    [SerializeField] private int _cloudShadowLayerId;
    [SerializeField] private MeshRenderer _shadow;

    [Range(1, 10)]
    [SerializeField] private int _cloudShadowAdditionalLayerId;

    [Range(1, 5)]
    [SerializeField] private float _speed = 3;

    private static MaterialPropertyBlock properties;

    public CloudsParticle StartMove(Vector2 startPos, Vector2 destPos, float scale, float moveSpeed, Action<CloudsParticle> callback)
    {
        transform.position = startPos;
        transform.localScale = Vector2.one * scale;
        gameObject.SetActive(true);

        // DOLocalMove works in parent space, so the world destination is converted first.
        // SetSpeedBased turns moveSpeed * 250 into units per second, so moveSpeed 5 moves 1250
        // units per second.
        transform.
            DOLocalMove(transform.parent.InverseTransformPoint(destPos), moveSpeed * 250).
            SetSpeedBased().
            OnComplete(() =>
            {
                gameObject.SetActive(false);
                callback(this);
            });

        // The target scale is a random 450–550. Its completion starts the ScaleDown/ScaleUp loop,
        // which only stops when the tweens are killed.
        transform.
            DOScale(Vector2.one * 500 * UnityEngine.Random.Range(0.9f, 1.1f), _speed * 500).
            SetSpeedBased().
            OnComplete(ScaleDown);

        return this;
    }

    private void OnDisable()
    {
        // Completing with callbacks runs pending OnComplete handlers, so a cloud disabled
        // mid-flight still returns itself through the callback. The Kill that follows removes the
        // new scale tween which that completion starts.
        DOTween.Complete(transform, true);
        DOTween.Kill(transform);
    }

    private void ScaleUp()
    {

        transform.
           DOScale(Vector2.one * 500 * UnityEngine.Random.Range(0.9f, 1.1f), _speed * 100).
           SetSpeedBased().
           OnComplete(ScaleDown);
    }

    private void ScaleDown()
    {

        transform.
           DOScale(Vector2.one * 400 * UnityEngine.Random.Range(0.9f, 1.1f), _speed * 100).
           SetSpeedBased().
           OnComplete(ScaleUp);
    }

    private void SetProperties(MeshRenderer render, int layerId)
    {
    }
}
