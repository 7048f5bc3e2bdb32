using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one ship skin together with its play button and unlock options. Activate shows the skin
/// and sets the play button from whether the ship is open. For a locked ship it creates one unlock
/// button per unlock method in the skin's properties. While enabled, it listens for any ship being
/// opened, then refreshes the play button and destroys the unlock buttons.
/// </summary>
public class ShipSkin : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// Unlock buttons created by Activate. Deactivate hides them, and DestroyButtonsForOpenShip
    /// destroys them.
    /// </summary>
    private OpenShipSkinBase[] _unlockObjects;

    private eShipName _ship;

    private Button _playBtn;


    #endregion

    public void Activate(eShipName ship, Transform openButtonsParent, Button playBtn)
    {
        _ship = ship;

        _playBtn = playBtn;

        gameObject.SetActive(true);

        PlayBtnActive();

        if (!PlayerProfile.OpenShips.Contains(ship))
        {
            // The array is sized on the first locked activation and reused afterwards. The buttons
            // of an earlier activation are destroyed before new ones fill its slots.
            if (_unlockObjects == null)
            {
                _unlockObjects = new OpenShipSkinBase[ResourcesHolder.GetShipsProperties().GetSkinProperty(_ship).UnlockMethods.Length];
            }
            DestroyButtonsForOpenShip();

            for (int i = 0; i < _unlockObjects.Length; i++)
            {
                // Each button is a prefab instance placed under the given parent and set up with
                // that method's count and store product.
                _unlockObjects[i] = Instantiate(ResourcesHolder.GetShipsProperties().GetSkinProperty(ship).UnlockMethods[i].UnlockSkinPrefab, openButtonsParent);

                _unlockObjects[i].Init(ship,
                    ResourcesHolder.GetShipsProperties().GetSkinProperty(ship).UnlockMethods[i].UnlockCount,
                    ResourcesHolder.GetShipsProperties().GetSkinProperty(ship).UnlockMethods[i].Product);
            }
        }
    }

    private void PlayBtnActive()
    {
        // Locked ships hide the play button entirely, not only disable it.
        _playBtn.interactable = PlayerProfile.OpenShips.Contains(_ship);
        _playBtn.gameObject.SetActive(_playBtn.interactable);
    }

    public void Deactivate()
    {
        if (_unlockObjects != null)
        {
            // The Unity bool check skips entries already destroyed or never filled.
            _unlockObjects.ForEach(b => { if (b) b.Deactivate(); });
        }
    }

    private void OnEnable()
    {
        // Subscribed only while enabled, so a disabled skin ignores unlocks.
        PlayerProfile.OnShipOpened += OnOpenShip;
    }

    private void OnDisable()
    {
        PlayerProfile.OnShipOpened -= OnOpenShip;
    }

    private void OnOpenShip()
    {
        // Fires for any opened ship; PlayBtnActive checks this skin's own ship.
        PlayBtnActive();

        DestroyButtonsForOpenShip();
    }

    public void DestroyButtonsForOpenShip()
    {
        if (_unlockObjects != null)
        {
            _unlockObjects.ForEach(b => { if (b) Destroy(b.gameObject); });
        }
    }
}
