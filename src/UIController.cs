using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the menu's popup windows one at a time. Awake creates every window from its prefab and
/// resets the two static queues. Requests are queued, with the out-of-queue list taking priority. A
/// window opens only when none is active, and each opened window's deactivate event chains to the
/// next one. It also relays the play-pressed and stars-animation events as static events.
/// </summary>
public class UIController : MonoBehaviour
{
    [SerializeField] private WindowViewBase[] _windowsPrefabs;

    #region Events

    /// <summary>
    /// Starting with empty handlers lets Invoke run without a null check.
    /// </summary>
    public static event Action OnPlayPressed = () => { };
    public static event Action<int> OnPlayedStarsAnim = (c) => { };

    #endregion

    #region Fields

    /// <summary>
    /// None means no window is showing and the next request may open one.
    /// </summary>
    private static eWindowName _activeWindow = eWindowName.None;
    private static Queue<eWindowName> _windowsQueue;
    private static Queue<eWindowName> _windowsOutOfQueue;

    #endregion

    #region UnityEngine

    private void Awake()
    {
        _windowsQueue = new Queue<eWindowName>();
        _windowsOutOfQueue = new Queue<eWindowName>();
        _windowsPrefabs.ForEach(w => {
            // Each window is created as a child and initialised once; the shown windows hide
            // themselves there.
            Instantiate(w, transform).Initialize();
        });
    }

    private void Start()
    {
        // The game manager's load and close events use the OpenWindow overload that matches their
        // delegate type. MainMenuLoad is called only after they are subscribed.
        DefaultObject<IGameManager>.Value.OnGameLoaded += OpenWindow;
        DefaultObject<IGameManager>.Value.OnGameClose += OpenWindow;
        DefaultObject<IGameManager>.Value.MainMenuLoad();
    }

    private void OnDestroy()
    {
        DefaultObject<IGameManager>.Value.OnGameLoaded -= OpenWindow;
        DefaultObject<IGameManager>.Value.OnGameClose -= OpenWindow;
    }

    #endregion

    public static void OpenWindow(eWindowName windowName)
    {
        // A window already waiting or already showing is not added again.
        if(!_windowsQueue.Contains(windowName) && _activeWindow != windowName)
        {
            _windowsQueue.Enqueue(windowName);   
        }

        OpenWindow();
    }

    public static void OpenWindowOutOfQueue(eWindowName windowName)
    {
        if (!_windowsOutOfQueue.Contains(windowName) && _activeWindow != windowName)
        {
            _windowsOutOfQueue.Enqueue(windowName);
        }

        OpenWindow();
    }

    private static void OpenWindow()
    {
        if (_activeWindow == eWindowName.None)
        {
            OpenNextWindow();
        }
    }

    private static void OpenNextWindow()
    {
        // Outside the menu nothing opens and the queues are kept, so waiting windows show on a
        // later OpenWindow call.
        if (!DefaultObject<IGameManager>.Value.IsInMenu())
        {
            _activeWindow = eWindowName.None;
            return;
        }

        // Example: with ContinueGame out of queue and DailyBonus then Agreement queued, the order
        // is ContinueGame, DailyBonus, Agreement.
        if (_windowsOutOfQueue.Count > 0)
        {
            _activeWindow = _windowsOutOfQueue.Dequeue();
            // The pool hands out the window. Its deactivate event calls back into this method, so
            // closing one window opens the next.
            UnityPoolManager.Instance.Pop<WindowViewBase>(_activeWindow).OnDeactivateWindowEvent += OpenNextWindow;
        }
        else if (_windowsQueue.Count > 0)
        {
            _activeWindow = _windowsQueue.Dequeue();
            UnityPoolManager.Instance.Pop<WindowViewBase>(_activeWindow).OnDeactivateWindowEvent += OpenNextWindow;
        }
        else
        {
            // Both queues are empty, so the next request opens at once.
            _activeWindow = eWindowName.None;
        }
    }

    public static void PlayStarsAnim(int starsCount)
    {
        OnPlayedStarsAnim.Invoke(starsCount);
    }

    public static void PlayPressed()
    {
        OnPlayPressed.Invoke();
    }
}
