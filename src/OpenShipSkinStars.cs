using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unlocks a ship by spending stars. The button stays clickable only while the balance covers the
/// price.
/// </summary>
public class OpenShipSkinStars : OpenShipSkinBase
{
    #region Inspector fields

    [SerializeField] AudioClip _buyClip;

    #endregion

    protected override void OnInited()
    {
        // Example: 12500 formats as "12,500" under a culture that uses comma grouping and becomes
        // "12 500".
        _lable.text = string.Format("{0:N0}", _count).Replace(',', ' ');

        CheckButtonInteractable();

        _button.onClick.AddListener(BuyShip);

        // Interactability is rechecked on every balance change. This is unsubscribed in OnDestroy.
        PlayerProfile.OnMoneyChange += CheckButtonInteractable;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        PlayerProfile.OnMoneyChange -= CheckButtonInteractable;
    }

    private void CheckButtonInteractable()
    {
        _button.interactable = PlayerProfile.TotalMoney >= _count;
    }

    private void BuyShip()
    {
        AudioController.PlaySound(_buyClip, 0.05f);

        // The float price is truncated to an int before it is deducted, e.g. 99.9 takes 99.
        PlayerProfile.TotalMoney -= (int)_count;
        PlayerProfile.OpenShip(_ship);
    }
}
