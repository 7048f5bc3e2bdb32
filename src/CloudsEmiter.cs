/*
 * Emits pooled cloud particles along the emitter's up axis. Each enable resets speed and interval
 * and prefills the path with evenly spaced clouds. Update then spawns one cloud at the emitter
 * each emission interval. Finished particles return through OnCompleteMovement into a queue, and
 * SpawnParticle reuses them before instantiating new ones. When UIController.OnPlayPressed fires,
 * a middle emitter doubles its speed and emits every 0.05 s.
 */
using System.Collections.Generic;
using UnityEngine;

public class CloudsEmiter : MonoBehaviour
{
    [SerializeField] private bool _middleEmiter;
    [SerializeField] private bool _useTimeOffset = true;
    [Range(0, 2000)]
    [SerializeField] private float _distance = 250;
    [Range(0, 15)]
    [SerializeField] private float _speed = 5;
    [Range(1, 10)]
    [SerializeField] private int _preBakedEmission = 6;
    [Range(0.05f, 1)]
    [SerializeField] private float _emisionTimeDefault = 0.6f;
    [SerializeField] private CloudsParticle _particlePrefab;
    [SerializeField] private Transform _cloudsParent;

    private float _emisionTime = 0.6f; 
    private float _currSpeed;
    private float _timerCurr = 0;

    private Queue<CloudsParticle> _inactiveParticles = new Queue<CloudsParticle>();

    private void OnEnable()
    {
        // These values are restored on every enable, so a sped-up emitter returns to its defaults
        // when it is re-enabled.
        _emisionTime = _emisionTimeDefault;
        _currSpeed = _speed;
        PreBakedEmission();
    }

    private void Start()
    {
        UIController.OnPlayPressed += SpeedUpEmitter;
    }

    private void OnDestroy()
    {
        UIController.OnPlayPressed -= SpeedUpEmitter;
    }

    private void PreBakedEmission()
    {
        // With distance 250 and 6 prebaked clouds, step is about 41.67. The points used are 208.3,
        // 166.7 and so on down to 0 along up, and the last one gives the emitter's own position.
        // Prebaked clouds start at scale 400, unlike the 100 used by Update.
        float step = _distance / _preBakedEmission;

        for (int i = 1; i <= _preBakedEmission; i++)
        {
            SpawnParticle(transform.TransformPoint(transform.up * (_distance - step * i)), _distance, 400);
        }
    }

    private void SpeedUpEmitter()
    {
        if (_middleEmiter)
        {
            // Each press doubles the current speed again, so repeated presses compound until the
            // next OnEnable resets it.
            _currSpeed *= 2;
            _emisionTime = 0.05f;
        }
    }

    private void Update()
    {
        if (_timerCurr <= 0)
        {
            SpawnParticle(transform.position, _distance, 100);
            // Random jitter of ±0.05 s is added only when _useTimeOffset is true.
            _timerCurr = _emisionTime + (_useTimeOffset ? Random.Range(-0.05f, 0.05f) : 0);
        }

        // The timer starts at 0, so the first Update spawns a cloud at once.
        _timerCurr -= Time.deltaTime;
    }

    private void SpawnParticle(Vector2 startPos, float distance, float startScale)
    {
        // Every particle heads for the same destination, distance along up, whether it comes from
        // the pool or is new.
        if (_inactiveParticles.Count > 0)
            _inactiveParticles.Dequeue().StartMove(startPos, transform.TransformPoint(transform.up.ToXYVector3() * distance), startScale, _currSpeed, OnCompleteMovement);
        else
            Instantiate(_particlePrefab, startPos, Quaternion.identity, _cloudsParent).StartMove(startPos, transform.TransformPoint(transform.up.ToXYVector3() * distance), startScale, _currSpeed, OnCompleteMovement);
    }

    private void OnCompleteMovement(CloudsParticle particle)
    {
        _inactiveParticles.Enqueue(particle);
    }
}
