/*
 * Planet body with a cap overlay that stays shown until the player's passed-planet count reaches
 * this planet's number. Entering the field raises that count and plays the cap opening with a
 * bounce of the body. Default stars spawn at most once per Init, on the first player entry, unless
 * the planet is first in its galaxy. One star may then be replaced by a ship item. Hidden planets
 * return to the planet pool.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class GalaxyPlanet: GalaxyBodyBase
{
    #region CustomInspector Variables

    [SerializeField] GameObject _capBody;
    [SerializeField] Animator _capAnimator;
    [SerializeField] CurlEf _curlEf;
    [SerializeField] Image _capGraphics;
    [SerializeField] Transform _capFrontPanel;
    [SerializeField] Image _capGraphicsFront;
    [SerializeField] ParticleSystem _stars_FX;
    
    [SerializeField] AudioClip _openClip;
    
    #endregion

    protected List<ShipItem> _shipItems = new List<ShipItem>();

    private bool _spawnStarsAlready;

    #region Main
    
    public override void Init(bool spawnStars, bool firstInNewGalaxy, Vector3 pos, Quaternion rotation, Transform parent, float bodyScale, float gravityRadius, bool isForkBody = false)
    {
        base.Init(spawnStars, firstInNewGalaxy, pos, rotation, parent, bodyScale, gravityRadius, isForkBody);
        _spawnStarsAlready = false;

        CheckCapVisible();
    }
    
    void CheckCapVisible()
    {
        // The animator stays disabled so the cap does not play until OpenBodyCap enables it.
        _capBody.SetActive(_bodyProperties.GetNumber > PlayerProfile.PassedPlanetsCount);

        _capGraphics.sprite = _bodyProperties.CapGraphics;
        _capGraphicsFront.sprite = _bodyProperties.CapGraphics;
        _capAnimator.enabled = false;
    }

    /// <summary>
    /// The body collider is off for the whole bounce. After a 1.15 s delay, the body grows 10%,
    /// then a further 15% (about 1.265 in total), then returns to the scale captured before the
    /// tweens, and only then is the collider re-enabled.
    /// </summary>
    void OpenBodyCap()
    {
        _capAnimator.enabled = true;
        _bodyCollider.enabled = false;
        Vector3 defaultScale = _body.localScale;

        AudioController.PlaySound(_openClip, 0.05f);

        _body.DOScale(_body.localScale * 1.1f, 0.1f)
            .SetDelay(1.15f)
            .OnComplete(delegate
            {
                _body.DOScale(_body.localScale * 1.15f, 0.15f)
                    .OnComplete(delegate
                    {
                        _body.DOScale(defaultScale, 0.35f)
                            .SetDelay(0.1f)
                            .OnComplete(delegate { _bodyCollider.enabled = true; });
                    });
            });
    }
    
    protected override void SpawnDefaultStars()
    {
        // Guards against a second spawn for the same Init; Init resets the flag.
        if (_spawnStarsAlready) return;
        _spawnStarsAlready = true;
        
        base.SpawnDefaultStars();
        SpawnShipItem();
    }

    protected void SpawnShipItem()
    {
        if (ActiveStarsCount == 0)
        {
            return;
        }
        
        List<eShipName> shipsCanSpawn = ResourcesHolder.GetShipsProperties().GetShipsUnlockByItems();
        // Iterates backwards so RemoveAt does not skip entries. Ships whose collected items
        // already reach their unlock count are dropped.
        for (int i = shipsCanSpawn.Count - 1; i >= 0; i--)
        {
            if (PlayerProfile.GetCollectedShipItems(shipsCanSpawn[i]) >= ResourcesHolder.GetShipsProperties()
                    .GetUnlockSkinPropertyByMethod(shipsCanSpawn[i], eShipSkinOpenMethod.ShipItems).UnlockCount)
            {
                shipsCanSpawn.RemoveAt(i);
            }
        }
        if (shipsCanSpawn.Count == 0)
        {
            return;
        }
        
        int spawnStarIndex = Random.Range(0, ActiveStarsCount);
        eShipName shipName = shipsCanSpawn[Random.Range(0, shipsCanSpawn.Count)];
        // The item appears at the chosen star, moves to that star's destination, and the star is
        // deactivated, so the item takes its place.
        ShipItem shipItem = ResourcesHolder.GetGameItem<ShipItem>($"ShipItems/{shipName}ShipItem", 
                _stars[spawnStarIndex].transform.position,
                _stars[spawnStarIndex].transform.rotation, transform)
            .Init(shipName);
        shipItem.MoveToPosition(_stars[spawnStarIndex].transform.position, _stars[spawnStarIndex].MoveDestPos);
        _shipItems.Add(shipItem);
        _stars[spawnStarIndex].Deactivate(false);
    }
    
    protected override void HideStars()
    {
        base.HideStars();
        // Ship items are destroyed rather than pooled.
        _shipItems.ForEach(s => { if(s.gameObject) Destroy(s.gameObject); }, () => _shipItems.Clear());
    }

    #endregion

    #region Unity Callbacks

    protected override void OnHideBody()
    {
        UnityPoolManager.Instance.Push(ePoolObject.Planet, this);
    }

    protected override void OnTriggerEnter2D(Collider2D other)
    {
        base.OnTriggerEnter2D(other);
        
        if (other.tag.Contains("Player"))
        {
            // Only a planet numbered above the current count raises it, so the cap opens once per
            // new planet.
            if (PlayerProfile.PassedPlanetsCount < _bodyProperties.GetNumber)
            {
                PlayerProfile.PassedPlanetsCount = _bodyProperties.GetNumber;
                OpenBodyCap();
            }

            if (_spawnStars && !_firstInGalaxy && !_spawnStarsAlready)
            {
                float bodyScaleDef = BodyScale;
                // Shrinks the body to two thirds over 0.25 s (scale 1.5 becomes 1), spawns the
                // stars, then grows it back.
                _body.DOScale(bodyScaleDef/1.5f, 0.25f)
                    .OnComplete(delegate
                    {
                        SpawnDefaultStars();
                        _body.DOScale(bodyScaleDef, 0.25f);
                    });
            }
        }
    }

    #endregion
}
