using UnityEngine;

/// <summary>
/// A daily bonus item whose reward unlocks the ship named in its reward entry once the collect
/// animation finishes.
/// </summary>
public class DailyBonusSkin : DailyBonusItem
{
    #region Inspector fields

    [SerializeField] private Transform _skinParent;

    #endregion

    #region Fields

    private ShipSkin _skin; 

    #endregion

    protected override void OnCollect(bool withAds)
    {
        base.OnCollect(withAds);

        // Unlocks the ship named by the reward's SkinName field.
        PlayerProfile.OpenShip(_reward.SkinName);
    }
}
