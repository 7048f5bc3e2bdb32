using System;
using System.Collections.Generic;
using Stores;
using UnityEngine;

/// <summary>
/// Keeps the menu windows by eWindowName and pools the reusable game objects (bodies, energy,
/// boosters) by their ePoolObject or eBooster key. Pop shows a window or hands out a free pooled
/// object, creating one from its Resources prefab when the pool is empty; Push hides a window or
/// returns an object to its pool. The first use of Instance creates the manager when no scene
/// object has done so, and its Awake starts the store, so prices are known before a shop button
/// asks for them.
/// </summary>
public class UnityPoolManager : MonoBehaviour
{
    #region Fields

    private static UnityPoolManager _instance;

    private readonly Dictionary<eWindowName, WindowViewBase> _windows = new Dictionary<eWindowName, WindowViewBase>();

    /// <summary>
    /// Free objects per key. An ePoolObject and an eBooster key never match, even with the same
    /// number, because boxed enums compare by type too.
    /// </summary>
    private readonly Dictionary<Enum, List<UnityPoolObject>> _freeObjects = new Dictionary<Enum, List<UnityPoolObject>>();

    #endregion

    public static UnityPoolManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("UnityPoolManager").AddComponent<UnityPoolManager>();
            }
            return _instance;
        }
    }

    #region UnityEngine

    private void Awake()
    {
        // A second manager (for instance one made lazily before the scene's own) removes itself,
        // so the windows stay registered in one place.
        if (_instance != null && _instance != this)
        {
            Destroy(this);
            return;
        }
        _instance = this;

        Payments.Init();
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    #endregion

    #region Windows

    /// <summary>
    /// Called by WindowViewBase.StartHide when UIController initializes the window.
    /// </summary>
    public void AddWindow(eWindowName windowName, WindowViewBase window)
    {
        _windows[windowName] = window;
    }

    public WindowViewBase GetBaseWindowObject(eWindowName windowName)
    {
        return GetBaseWindowObject<WindowViewBase>(windowName);
    }

    public T GetBaseWindowObject<T>(eWindowName windowName) where T : WindowViewBase
    {
        WindowViewBase window;
        if (!_windows.TryGetValue(windowName, out window) || window == null)
        {
            throw new InvalidOperationException("Window " + windowName + " was not initialized by UIController");
        }
        return (T)window;
    }

    /// <summary>
    /// Shows the window and returns it, so the caller can wait for its deactivate event.
    /// </summary>
    public WindowViewBase Pop(eWindowName windowName)
    {
        return Pop<WindowViewBase>(windowName);
    }

    public T Pop<T>(eWindowName windowName) where T : WindowViewBase
    {
        T window = GetBaseWindowObject<T>(windowName);
        window.Activate();
        return window;
    }

    /// <summary>
    /// Hides the window; its deactivate event fires once.
    /// </summary>
    public void Push(eWindowName windowName, WindowViewBase window)
    {
        (window != null ? window : GetBaseWindowObject(windowName)).Deactivate();
    }

    #endregion

    #region Pool objects

    public T Pop<T>(ePoolObject key, string prefabPath) where T : UnityPoolObject
    {
        return PopObject<T>(key, prefabPath);
    }

    public T Pop<T>(eBooster key, string prefabPath) where T : UnityPoolObject
    {
        return PopObject<T>(key, prefabPath);
    }

    public void Push(ePoolObject key, UnityPoolObject poolObject)
    {
        PushObject(key, poolObject);
    }

    public void Push(eBooster key, UnityPoolObject poolObject)
    {
        PushObject(key, poolObject);
    }

    /// <summary>
    /// Reuses the most recently pushed free object, active again, or instantiates the prefab at
    /// prefabPath (Resources) and calls Create on it once.
    /// </summary>
    private T PopObject<T>(Enum key, string prefabPath) where T : UnityPoolObject
    {
        List<UnityPoolObject> free = GetFreeObjects(key);
        while (free.Count > 0)
        {
            UnityPoolObject pooled = free[free.Count - 1];
            free.RemoveAt(free.Count - 1);

            // Skips objects destroyed while they waited in the pool.
            if (pooled == null)
            {
                continue;
            }

            pooled.gameObject.SetActive(true);
            return (T)pooled;
        }

        T created = ResourcesHolder.GetPrefabWithObject<T>(prefabPath, transform);
        created.Group = key;
        created.Create();
        return created;
    }

    /// <summary>
    /// Calls OnPush, deactivates the object and keeps it under the manager. An object already in
    /// the pool is not added twice, and a notRepeatObj object is destroyed instead of kept.
    /// </summary>
    private void PushObject(Enum key, UnityPoolObject poolObject)
    {
        if (poolObject == null)
        {
            return;
        }

        List<UnityPoolObject> free = GetFreeObjects(key);
        if (free.Contains(poolObject))
        {
            return;
        }

        poolObject.OnPush();
        poolObject.gameObject.SetActive(false);

        if (poolObject.statePoolObj.Contains(eStatePoolObject.notRepeatObj))
        {
            Destroy(poolObject.gameObject);
            return;
        }

        poolObject.transform.SetParent(transform);
        poolObject.Group = key;
        free.Add(poolObject);
    }

    private List<UnityPoolObject> GetFreeObjects(Enum key)
    {
        List<UnityPoolObject> free;
        if (!_freeObjects.TryGetValue(key, out free))
        {
            free = new List<UnityPoolObject>();
            _freeObjects.Add(key, free);
        }
        return free;
    }

    #endregion
}
