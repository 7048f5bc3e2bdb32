/*
 * Ship orbit states: outside orbit, in orbit, or in orbit with gravity.
 */
using UnityEngine;
using DG.Tweening;

public enum eShipState
{
    OutOrbit,
    InOrbit,
    InOrbitWithGravity,
 }
