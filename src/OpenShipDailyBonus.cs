using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An unlock option whose init hook does nothing, so its button and label keep the prefab setup.
/// </summary>
public class OpenShipDailyBonus : OpenShipSkinBase
{
    protected override void OnInited()
    {
        
    }
}
