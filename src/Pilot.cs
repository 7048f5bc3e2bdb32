/*
 * Moves a spawned pilot either by orbiting toward a ring around a galaxy body or by drifting
 * forward, while spinning in a random direction. If a game begin, pre-continue or close event does
 * not destroy it first, the game ends when its lifetime runs out.
 */
using System;
using UnityEngine;

public class Pilot : MonoBehaviour
{
    private Vector2 _destPos;
    private bool _localMove;

    private int _dir = 1;
    private float _timeToLive = 2.0f;

    public Pilot Init(Vector2 pos, GalaxyBodyBase galaxyBody)
    {
        // Offset from the body's centre, scaled to CenterOrbit, toward pos; it is later compared
        // against localPosition.
        _destPos = (pos - galaxyBody.transform.position.ToVector2()).normalized * galaxyBody.CenterOrbit;
        transform.position = pos;
        _timeToLive = 2.5f;
        _dir = UnityEngine.Random.value > 0.5f ? 1 : -1;
        _localMove = true;

        return this;
    }

    public Pilot Init(Vector2 pos, Vector2 destPos)
    {
        _destPos = destPos;
        transform.position = pos;
        _timeToLive = 2.0f;
        _dir = UnityEngine.Random.value > 0.5f ? 1 : -1;
        _localMove = false;
        return this;
    }

    private void Start()
    {
        DefaultObject<IGameManager>.Value.OnGameBegin += DestroyStarman;
        DefaultObject<IGameManager>.Value.OnPreGameContinue += DestroyStarman;
        DefaultObject<IGameManager>.Value.OnGameClose += DestroyStarman;
    }

    private void OnDestroy()
    {
        DefaultObject<IGameManager>.Value.OnGameBegin -= DestroyStarman;
        DefaultObject<IGameManager>.Value.OnPreGameContinue -= DestroyStarman;
        DefaultObject<IGameManager>.Value.OnGameClose -= DestroyStarman;
    }

    void Update()
    {
        if (_localMove)
        {
            // Turns both the position and the target by 0.5 degrees per frame, then eases toward
            // the target at 0.25 * deltaTime.
            transform.localPosition = transform.localPosition.ToVector2().Rotate(_dir * 0.5f);
            _destPos = _destPos.Rotate(_dir * 0.5f);
            transform.localPosition = Vector2.Lerp(transform.localPosition, _destPos, 0.25f * Time.deltaTime);

            transform.Rotate(0, 0, -_dir * 0.75f);
        }
        else
        {
            // Drifts along its up vector at 0.5 units per second.
            transform.position += transform.up * Time.deltaTime / 2f;
            transform.Rotate(0, 0, _dir * 0.75f);
        }

        SetTimer();
    }

    private void SetTimer()
    {
        // Stops the countdown once it reaches zero, so GameEnd is called only once, e.g. after 2.5
        // s for the orbit variant.
        if (_timeToLive <= 0)
        {
            return;
        }

        _timeToLive -= Time.deltaTime;

        if (_timeToLive <= 0)
        {
            DefaultObject<IGameManager>.Value.GameEnd();
        }
    }

    private void DestroyStarman()
    {
        Destroy(gameObject);
    }
}
