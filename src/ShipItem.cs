/*
 * A pickup that grants a ship type: Init stores which ship it is, and pickup raises OnCollect with
 * that ship, the sprite, this transform and a UI prefab before the base handling.
 */
using UnityEngine;

// Ship - Ship Joy
public class ShipItem : PickUpBase {

  // Ship in shop
  public static event System.Action<eShipName, Sprite, Transform, GameObject> OnCollect =
    (eShipName ship, Sprite graphics, Transform item, GameObject prefab) => { };

  [SerializeField]
  private GameObject _uiShipItemPrefab = null;

  private eShipName _shipItem;

  public ShipItem Init(eShipName ship) {
    _shipItem = ship;
    return this;
  }

  protected override void PickUp() {
    OnCollect.Invoke(_shipItem, _graphics.sprite, transform, _uiShipItemPrefab);
    base.PickUp();
  }

  public override void Deactivate() {
    base.Deactivate();
    gameObject.SetActive(false);
  }
}
