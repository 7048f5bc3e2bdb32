/*
 * Booster enum with one member, AutoPilot, set to one, so zero names no booster.
 */
using UnityEngine;
using DG.Tweening;

public enum eBooster
{
    AutoPilot = 1,
}
