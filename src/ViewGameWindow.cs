/*
 * Drives the in-game HUD. It shows total money, a score of ten points per passed planet, an energy
 * bar and a ship-item counter, and it plays DOTween animations that fly collected stars, energy
 * and ship items from the play field into those HUD elements. Initialize hooks Show and Hide to
 * the game manager's begin, continue, end and close events. Start subscribes the refreshes and
 * animations to static pickup, fuel and money events, and OnDestroy removes all of these. Each
 * star animation ends by calling the game manager's StarCollected once per star, and OnDisable
 * destroys star copies still in flight.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ViewGameWindow : WindowViewBase
{
	[SerializeField]
	private Text _moneyText = null;

	[SerializeField]
	private Transform _moneyIcon = null;

	[SerializeField]
	private Text _scoreText = null;

	[SerializeField]
	private Transform _energyPanel = null;

	[SerializeField]
	private GameObject _energyFlash = null;

	[SerializeField]
	private Image _energyBar = null;

	[SerializeField]
	private Transform _energyIcon = null;

	[SerializeField]
	private RectTransform _shipItemsPanel = null;

	[SerializeField]
	private Image _shipItemsIcon = null;

	[SerializeField]
	private Text _shipItemsCountText = null;

	[SerializeField]
	private GameObject _uiStarPrefab = null;

	private List<GameObject> _energiesCollected = null;

	/// <summary>
	/// Holds one list per star burst started by StarsAnim or CoinsAnimBonusShipDeath, so that
	/// OnDisable can destroy stars whose tweens have not finished.
	/// </summary>
	private List<List<Transform>> _starsCollected = null;

	private void Awake()
	{
		var rect = GetComponent<RectTransform>().rect;
		rect.Set(Screen.safeArea.x, Screen.safeArea.y, Screen.safeArea.width, Screen.safeArea.height);
        _energiesCollected = new List<GameObject>();
        _starsCollected = new List<List<Transform>>();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Each time the HUD is shown, the money text is refreshed and the energy bar is reset to
		// full with the flash off.
		SetMoneyAmountTotal();
		InitEnergy();
	}

	protected override void Start()
	{
		base.Start();
		PlayerProfile.OnMoneyChange += SetMoneyAmountTotal;
		DefaultObject<IGameManager>.Value.OnPlanetPassed += SetPlanetsAmountBySession;

		DefaultObject<IGameManager>.Value.OnGameBegin += SetPlanetsAmountBySession;
		Star.OnCollect += StarsAnim;
		Energy.OnCollect += EnergyAnim;
		ShipItem.OnCollect += ShipItemCollect;
		Ship.OnDecreaseFuel += DecreaseEnergy;
		Ship.OnIncreaseFuel += IncreaseTempEnergy;

		BonusShip.OnBonusShipCollected += CoinsAnimBonusShipDeath;

		// A zero-duration tween pushes the ship-item panel right by its own width so it starts
		// hidden; ShipItemCollect later slides it in to x = 0 and back out again.
		_shipItemsPanel.DOLocalMoveX(_shipItemsPanel.rect.width, 0);
		SetPlanetsAmountBySession(0);
	}

	private void OnDestroy()
	{
		PlayerProfile.OnMoneyChange -= SetMoneyAmountTotal;
		DefaultObject<IGameManager>.Value.OnPlanetPassed -= SetPlanetsAmountBySession;

		DefaultObject<IGameManager>.Value.OnGameBegin -= SetPlanetsAmountBySession;
		DefaultObject<IGameManager>.Value.OnGameBegin -= Show;
		DefaultObject<IGameManager>.Value.OnGameContinue -= Show;
		DefaultObject<IGameManager>.Value.OnGameEnd -= Hide;
		DefaultObject<IGameManager>.Value.OnGameClose -= Hide;

		Star.OnCollect -= StarsAnim;
		Energy.OnCollect -= EnergyAnim;
		ShipItem.OnCollect -= ShipItemCollect;
		Ship.OnDecreaseFuel -= DecreaseEnergy;
		Ship.OnIncreaseFuel -= IncreaseTempEnergy;
		BonusShip.OnBonusShipCollected -= CoinsAnimBonusShipDeath;
	}

	public override void OnDisable()
	{
		base.OnDisable();

		_energiesCollected.ForEach((n) => { DOTween.Complete(n); Destroy(n); });
		_energiesCollected.Clear();
        _starsCollected.ForEach((sl) => {
            sl.ForEach((s) => 
            { 
                // The Unity null check skips stars that were already destroyed when their burst
                // finished.
                if (s)
                {
                    Destroy(s.gameObject);
                    DOTween.Complete(s, true); 
                }
            });
        });
        _starsCollected.Clear();
    }

	public override void Initialize()
	{
		base.StartHide(eWindowName.Game);
		// These four subscriptions are removed in OnDestroy, not OnDisable, so they stay active
		// while the HUD is hidden and can show it again.
		DefaultObject<IGameManager>.Value.OnGameBegin += Show;
		DefaultObject<IGameManager>.Value.OnGameContinue += Show;
		DefaultObject<IGameManager>.Value.OnGameEnd += Hide;
		DefaultObject<IGameManager>.Value.OnGameClose += Hide;
	}

	#region Window logic
	private void Hide()
	{
		base.Hide(eWindowName.Game);
	}

	private void Show()
	{
		base.Show(eWindowName.Game);
	}

	#endregion

	private void SetMoneyAmountTotal()
	{
		_moneyText.text = PlayerProfile.TotalMoney.ToString();
	}

	private void SetPlanetsAmountBySession()
	{
		// Each passed planet is worth 10 points, so 7 passed planets display as "70"; the int
		// overload below does the same for a count handed in by the event.
		_scoreText.text = (10 * DefaultObject<IGameManager>.Value.PlanetPassedCount()).ToString();
	}

	private void SetPlanetsAmountBySession(int amount)
	{
		_scoreText.text = (10 * amount).ToString();
	}

	private void ShipItemCollect(eShipName ship, Sprite icon, Transform item, GameObject uiItemPrefab)
	{
		_shipItemsIcon.sprite = icon;
		_shipItemsIcon.preserveAspect = true;
		// This shows the count from before this pickup, because the profile is only increased when
		// the flying copy arrives; for example, 4/10 turns into 5/10 at that moment.
		SetShipItemCount(ship);

		// The copy starts at the item's world position and rotation but is parented under the
		// icon, so tweening its local position to zero over 0.8 s moves it onto the icon while the
		// panel slides in over 0.3 s.
		var uiItem = Instantiate(uiItemPrefab, item.position, item.rotation, _shipItemsIcon.transform).transform;
        _shipItemsPanel.DOLocalMoveX(0, 0.3f);
        uiItem.DOLocalMove(Vector3.zero, 0.8f)
			.OnComplete(() =>
			{
				Destroy(uiItem.gameObject);
				PlayerProfile.IncreaseCollectedShipItems(ship);
				SetShipItemCount(ship);
                // Slides the panel back off by its width after a 0.5 s pause.
                _shipItemsPanel.DOLocalMoveX(_shipItemsPanel.rect.width, 0.3f).SetDelay(0.5f);
			});
	}

	private void SetShipItemCount(eShipName ship)
	{
		// Formats the text as collected/required, taking the required count from the unlock
		// property whose method is ShipItems for this ship.
		_shipItemsCountText.text = $"{PlayerProfile.GetCollectedShipItems(ship)}/{ResourcesHolder.GetShipsProperties().GetUnlockSkinPropertyByMethod(ship, eShipSkinOpenMethod.ShipItems).UnlockCount}";
	}

	private void StarsAnim(Vector2 pos, GalaxyBodyBase galaxyBody, int direction, bool withAnim)
	{
		// Without animation nothing is spawned, and StarCollected is not called from here.
		if (!withAnim)
			return;

		var stars = new List<Transform>();
		// Half the scene camera's width caps how far from the body a star can land; the minimum
		// distance is the body's gravity radius.
		var screenHalfWidth = DefaultObject<GameSceneCamera>.Value.GetWidth() / 2;

		for (var i = 0; i < 15; i++)
			stars.Add(ResourcesHolder.GetGameItem("Star", pos, Quaternion.identity));
        _starsCollected.Add(stars);

        var index = 0;
		// Stars fan across 90 degrees. With 15 stars the step is 6, so direction -1 gives angles
		// 45, 39, ... down to -39, and direction +1 gives 315, 321, ... up to 399, each passed to
		// Rotate on the body's right vector multiplied by direction.
		var angle = direction < 0 ? 45 : 315;
		var angleDelta = 90f / stars.Count;
		stars.ForEach((s) =>
		{
			// These stars are only for show, so their Star behaviour and colliders are turned off
			// before they move.
			s.GetComponent<Star>().enabled = false;
			s.GetComponent<Star>().DeactivateColliders();
			var toPos = (Vector2)(galaxyBody.transform.position + (direction * galaxyBody.transform.right).Rotate(angle + angleDelta * index * direction) 
                * Random.Range(galaxyBody.GravityRadius, screenHalfWidth));
			++index;

			s.DOJump(toPos, 1.5f * direction, 1, 0.75f)
				.OnComplete(() =>
			{
				s.GetComponent<Star>().DeactivateShadow();
				// Moving to its current position holds the star still for 0.5 to 1 s before it
				// heads to the HUD.
				s.DOMove(s.position, Random.Range(0.5f, 1f)).OnComplete(() =>
				{
					var starPos = s.position.ToVector2();
					Destroy(s.gameObject);
					// The world star is swapped for a UI star made from _uiStarPrefab at the same
					// point under the money icon; that star then flies to the icon's centre and
					// reports one collected star.
					s = Instantiate(_uiStarPrefab, starPos, Quaternion.identity, _moneyIcon).transform;
					s.DOLocalMove(Vector3.zero, 0.75f).OnComplete(() =>
					{
						stars.Remove(s);
						Destroy(s.gameObject);
						DefaultObject<IGameManager>.Value.StarCollected();
					});
				});
			});
		});
	}

	private void CoinsAnimBonusShipDeath(Vector2 pos)
	{
		var stars = new List<Transform>();
		for (var i = 0; i < 30; i++)
			stars.Add(ResourcesHolder.GetGameItem("Star", pos, Quaternion.identity));
        _starsCollected.Add(stars);

        stars.ForEach((s) =>
		{
			s.GetComponent<Star>().enabled = false;
			s.GetComponent<Star>().DeactivateColliders();
			// Points every star along the camera's LookatStart-to-LookatEnd direction.
			s.up = DefaultObject<GameSceneCamera>.Value.LookatEnd - DefaultObject<GameSceneCamera>.Value.LookatStart;
			
			// Picks a random spot in the upper part of the view (viewport x from 0.1 to 0.9, y
			// from 0.4 to 0.9) and turns it into a world point with the scene camera.
			var viewportPos = new Vector2(Random.Range(0.1f, 0.9f), Random.Range(0.4f, 0.9f));
            var toPos = (Vector2)DefaultObject<GameSceneCamera>.Value.Camera.ViewportToWorldPoint(viewportPos);
			
			// The jump power is anywhere from -1.5 to 1.5, so the stars arc to either side.
			s.DOJump(toPos, 1.5f * Random.Range(-1f, 1f), 1, 1f)
				.OnComplete(() =>
				{
					s.DOMove(s.position, Random.Range(0.5f, 1f)).OnComplete(() =>
					{
						// Unlike StarsAnim, the same star object is reparented under the money
						// icon instead of being replaced by a UI prefab.
						s.SetParent(_moneyIcon);
						s.DOLocalMove(Vector3.zero, 0.75f).OnComplete(() =>
						{
							stars.Remove(s);
							Destroy(s.gameObject);
							DefaultObject<IGameManager>.Value.StarCollected();
						});
					});
				});
		});
	}

	#region Energy

	private void InitEnergy()
	{
		_energyBar.fillAmount = 1;
		RefreshEnergyFlash(false);
	}

	private void IncreaseTempEnergy(int fuel)
	{
	}

	private void IncreaseEnergy()
	{
		_energyBar.fillAmount = 1;
		RefreshEnergyFlash(false);
	}

	private void DecreaseEnergy(int count, int maxCount)
	{
		// The cast avoids integer division: 2 of 10 fuel gives 0.2 rather than 0. Because 2 is
		// below 3, the low-energy flash is switched on, and it stays on until InitEnergy or
		// IncreaseEnergy turns it off.
		_energyBar.fillAmount = (float)count / maxCount;
		if (count < 3)
		{
			OutOfEnergyAnim();
		}
	}

	private void OutOfEnergyAnim()
	{
		RefreshEnergyFlash(true);
	}

	private void RefreshEnergyFlash(bool activate)
	{
		_energyFlash.SetActive(activate);
	}

	private void EnergyAnim(Vector2 pos, Quaternion rotation)
	{
		// The energy icon jumps to the pickup's position and tweens back to its local origin in
		// 0.5 s. On arrival the bar refills and the panel pulses to 1.2 scale over 0.3 s, then
		// back to 1 over 0.2 s.
		_energyIcon.position = pos;
		_energyIcon.DOLocalMove(Vector2.zero, 0.5f).OnComplete(() =>
		{
			IncreaseEnergy();
			_energyPanel.DOScale(Vector2.one * 1.2f, 0.3f).OnComplete(() => 
			{
				_energyPanel.DOScale(Vector2.one, 0.2f);
			});
		});
	}
	#endregion
}
