using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scene object kept by UnityPoolManager. The group is the key it is popped and pushed under
/// (an ePoolObject or an eBooster value); the manager sets it when it creates the object.
/// </summary>
public class UnityPoolObject : MonoBehaviour, IPoolObject<Enum>
{
    #region Fields

    private Enum _group;
    private List<eStatePoolObject> _statePoolObj = new List<eStatePoolObject>() { eStatePoolObject.defaultObj };

    #endregion

    #region IPoolObject

    public Enum Group
    {
        get { return _group; }
        set { _group = value; }
    }

    public List<eStatePoolObject> statePoolObj
    {
        get { return _statePoolObj; }
        set { _statePoolObj = value; }
    }

    /// <summary>
    /// Runs once, right after the manager has instantiated the object from its prefab.
    /// </summary>
    public virtual void Create()
    {
    }

    /// <summary>
    /// Runs each time the object goes back to the pool, before it is deactivated.
    /// </summary>
    public virtual void OnPush()
    {
    }

    #endregion
}
