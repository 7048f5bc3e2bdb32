using UnityEngine;

/// <summary>
/// Base of every menu window. UIController instantiates each window once and calls Initialize,
/// where the window names itself with StartHide: that registers it with UnityPoolManager under its
/// eWindowName and hides it. From then on the pool manager shows (Pop) and hides (Push) it by name.
/// </summary>
public abstract class WindowViewBase : MonoBehaviour
{
    #region Events

    /// <summary>
    /// Raised each time the window is hidden. The handlers are dropped before they run, so every
    /// handler fires once; UIController adds OpenNextWindow again on each pop.
    /// </summary>
    public event EventWindowView OnDeactivateWindowEvent;

    #endregion

    #region Fields

    private eWindowName _windowName = eWindowName.None;
    private eWindowState _windowState = eWindowState.closeWindow;

    #endregion

    #region Properties

    public eWindowName WindowName => _windowName;

    public bool IsWindowShown => _windowState == eWindowState.openingWindow;

    #endregion

    #region UnityEngine

    protected virtual void OnEnable()
    {
    }

    protected virtual void Start()
    {
    }

    public virtual void OnDisable()
    {
    }

    #endregion

    public abstract void Initialize();

    /// <summary>
    /// Called from Initialize: registers the window under its name and hides it without raising
    /// the deactivate event.
    /// </summary>
    protected void StartHide(eWindowName windowName)
    {
        _windowName = windowName;
        UnityPoolManager.Instance.AddWindow(windowName, this);
        _windowState = eWindowState.closeWindow;
        gameObject.SetActive(false);
    }

    protected void Show(eWindowName windowName)
    {
        UnityPoolManager.Instance.Pop(windowName);
    }

    protected void Hide(eWindowName windowName)
    {
        UnityPoolManager.Instance.Push(windowName, this);
    }

    #region Pool manager

    /// <summary>
    /// The state is set before activation, so OnEnable overrides already see the window as shown.
    /// </summary>
    public void Activate()
    {
        _windowState = eWindowState.openingWindow;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the window, then raises the deactivate event once. Handlers added while it runs (for
    /// instance by a window popped from the queue) stay for the next time.
    /// </summary>
    public void Deactivate()
    {
        _windowState = eWindowState.closeWindow;
        gameObject.SetActive(false);

        EventWindowView handlers = OnDeactivateWindowEvent;
        OnDeactivateWindowEvent = null;
        if (handlers != null)
        {
            handlers();
        }
    }

    #endregion
}
