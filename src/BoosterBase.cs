/*
 * Booster contract: Init starts it with a removal callback, OnUpdate runs every frame and
 * Deactivate ends it.
 */
using UnityEngine;

public abstract class BoosterBase : ScriptableObject
{
    public abstract eBooster Booster { get; }

    public abstract void Init(System.Action<BoosterBase> onDeactivate);
    public abstract void OnUpdate(float deltaTime);
    public abstract void Deactivate();
}
