/*
 * Editor-created asset listing, per ship, its prefabs and the ways its skin can be unlocked, plus
 * the order of skins. The getters do linear scans over that list and return null when nothing
 * matches.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "GravityGlide/Skins Properties", fileName = "SkinsProperties")]
public class SkinsProperties : ScriptableObject {

    [SerializeField] protected List<UnlockSkinMethod> _skinsProperties;
    [SerializeField] private List<eShipName> _skinsOrder;

    public List<UnlockSkinMethod> Properties => _skinsProperties;
    public List<eShipName> SkinsOrder => _skinsOrder;

    /// <summary>
    /// Returns the first entry for the ship, so later duplicates are never seen.
    /// </summary>
    public UnlockSkinMethod GetSkinProperty(eShipName ship) {
        for (int i = 0; i < _skinsProperties.Count; i++) {
            if (_skinsProperties[i].Ship == ship) {
                return _skinsProperties[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Unlike GetSkinProperty, it keeps scanning later entries of the same ship when an earlier one
    /// lacks the method.
    /// </summary>
    public ShipSkinOpenMethod GetUnlockSkinPropertyByMethod(eShipName ship, eShipSkinOpenMethod method) {
        for (int i = 0; i < _skinsProperties.Count; i++) {
            if (_skinsProperties[i].Ship == ship) {
                for (int j = 0; j < _skinsProperties[i].UnlockMethods.Length; j++) {
                    if (_skinsProperties[i].UnlockMethods[j].UnlockMethod == method) {
                        return _skinsProperties[i].UnlockMethods[j];
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Collects ships that have a ShipItems unlock and also appear in _skinsOrder, in
    /// _skinsProperties order; a ship with two such methods is added twice.
    /// </summary>
    public List<eShipName> GetShipsUnlockByItems() {
        List<eShipName> list = new List<eShipName>();
        for (int i = 0; i < _skinsProperties.Count; i++) {
            for (int j = 0; j < _skinsProperties[i].UnlockMethods.Length; j++) {
                if (_skinsProperties[i].UnlockMethods[j].UnlockMethod == eShipSkinOpenMethod.ShipItems && _skinsOrder.Contains(_skinsProperties[i].Ship)) {
                    list.Add(_skinsProperties[i].Ship);
                }
            }
        }

        return list;
    }

    [System.Serializable]
    public class UnlockSkinMethod {
        public eShipName Ship;
        public ShipSkin ShipSkinPrefab;
        public Ship ShipPrefab;
        public ShipSkinOpenMethod[] UnlockMethods;
    }

    [System.Serializable]
    public class ShipSkinOpenMethod {
        public eShipSkinOpenMethod UnlockMethod;
        public eStoreProducts Product;
        public float UnlockCount;
        public OpenShipSkinBase UnlockSkinPrefab;
    }
}
