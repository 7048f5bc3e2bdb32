/*
 * Two window states, closed and opening; closeWindow is zero and so the default.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public enum eWindowState
{
    closeWindow,
    openingWindow,
}
