using Stores;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unlocks a ship through an in-app purchase of the configured product. The label shows the store
/// price when one is available.
/// </summary>
public class OpenShipSkinRealMoney : OpenShipSkinBase
{
    protected override void OnInited()
    {
        EditLableCount();

        _button.interactable = true;
        _button.onClick.AddListener(BuyShip);
    }

    private void BuyShip()
    {
        Payments.Buy(_product, OnCompletePayment);
    }

    private void OnCompletePayment(eStoreProducts product)
    {
        // None means the payment gave no product, so nothing is unlocked.
        if (product == eStoreProducts.None) return;

        // A purchase of some other product does not open this ship.
        if(product == _product)
        {
            PlayerProfile.OpenShip(_ship);
        }
    }

    private void EditLableCount()
    {
        _lable.text = Payments.GetLocalizedPrice(_product);

        if (string.IsNullOrEmpty(_lable.text))
        {
            // Fallback when the store returns no price. Example: _count 2.99 gives "2.99$" (the
            // decimal separator follows the current culture).
            _lable.text = string.Format("{0:N2}$", _count);
        }
    }
}
