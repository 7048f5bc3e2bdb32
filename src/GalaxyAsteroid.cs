/*
 * Asteroid body: shrinks the requested body scale to 90% before the base setup, spawns no ring of
 * default stars, and returns itself to the asteroid pool when hidden.
 */
using UnityEngine;

public class GalaxyAsteroid: GalaxyBodyBase
{
    public override void Init(bool spawnStars, bool firstInNewGalaxy, Vector3 pos, Quaternion rotation, Transform parent, float bodyScale, float gravityRadius, bool isForkBody = false)
    {
        base.Init(spawnStars, firstInNewGalaxy, pos, rotation, parent, bodyScale * 0.9f, gravityRadius, isForkBody);
    }

    protected override void SpawnDefaultStars()
    {
    }

    protected override void OnHideBody()
    {
        UnityPoolManager.Instance.Push(ePoolObject.Asteroid, this);
    }
}
