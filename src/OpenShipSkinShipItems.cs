using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unlocks a ship once enough of its items have been collected. The label shows collected against
/// required.
/// </summary>
public class OpenShipSkinShipItems : OpenShipSkinBase
{
    protected override void OnInited()
    {
        EditLableCount();

        // The check runs only at init, so the ship opens the next time this option is initialised
        // with enough items.
        CheckForOpenShip();
    }

    private void EditLableCount()
    {
        _lable.text = string.Format("{0:N0}/{1:N0}", PlayerProfile.GetCollectedShipItems(_ship), _count);
    }

    private void CheckForOpenShip()
    {
        if (PlayerProfile.GetCollectedShipItems(_ship) >= _count)
        {
            PlayerProfile.OpenShip(_ship);
        }
    }
}
