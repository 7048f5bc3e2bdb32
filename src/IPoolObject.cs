/*
 * Pool object kinds and per-object state flags, plus a contract exposing a group key, a mutable
 * list of state flags, and Create and OnPush hooks.
 */
using System.Collections.Generic;
using UnityEngine;
 
public enum ePoolObject
{
    Planet,
    Energy,
    Asteroid,
    Pulsar,
    Booster
}

public enum eStatePoolObject
{
    defaultObj = 0,
    notDestroyObj = 1,
    notRepeatObj = 2,
}

public interface IPoolObject<T>
{
    T Group { get; } 
    List<eStatePoolObject> statePoolObj { get; set; }
    void Create();
    void OnPush();
}
