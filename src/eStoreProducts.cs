/*
 * Store product identifiers, with None first as the zero default.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public enum eStoreProducts
{
    None,
    RemoveAds,
    GuitarSkin,
    MummySkin,
    WcSkin
}
