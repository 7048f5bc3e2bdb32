/*
 * Shows the online leaderboard. Each time the window is enabled it clears the top-place entries,
 * shows a waiting animation and asks NetworkController for scores, and OnDataLoaded then fills the
 * window. The first scores go to the fixed top-place entries and the rest go into LeaderboardItem
 * rows that are reused between loads, with surplus rows destroyed. The player's own row is
 * highlighted and scrolled to one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ViewLeaderboardWindow : WindowViewBase
{
	[SerializeField]
	private Button _backBtn = null;

	[SerializeField]
	private TopLeaderboardItem[] _topPlaces = null;

	[SerializeField]
	private LeaderboardItem _itemPrefab = null;

	[SerializeField]
	private ScrollRect _leaderboardScroll = null;

	[SerializeField]
	private AudioClip _closeClip = null;

	[SerializeField]
	private GameObject _waitingAnim = null;

	private List<LeaderboardItemBase> _items;

	public override void Initialize()
	{
		base.StartHide(eWindowName.Leaderboard);
		_items = new List<LeaderboardItemBase>();
		_backBtn.onClick.AddListener(Hide);
	}

	private void Hide()
	{
		AudioController.PlaySound(_closeClip, 0.05f);
		UnityPoolManager.Instance.Pop(eWindowName.MainMenu);
		base.Hide(eWindowName.Leaderboard);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		ClearData();
		NetworkController.Instance.GetLeaderboard(OnDataLoaded);
	}

	private void ClearData()
	{
		ScrollActive(false);

		for (var i = 0; i < _topPlaces.Length; i++)
		{
			// Empties every top-place entry so old names do not show while the new request is
			// pending.
			_topPlaces[i].Init(string.Empty, string.Empty, string.Empty, false);
		}
	}

	private void OnDataLoaded(LeaderboardData data)
	{
		ScrollActive(true);

		var myPlace = -1;
		var localIndex = 0;
		
		// For example, with 3 top places and 10 scores, scores 0 to 2 fill the top places, scores
		// 3 to 9 fill rows 0 to 6 with ranks 4 to 10, and localIndex ends at 7.
		for (var i = 0; i < data.scores.Length; i++)
		{
			if (i < _topPlaces.Length)
			{
				_topPlaces[i].Init((i + 1).ToString(), data.scores[i].name, data.scores[i].score.ToString(), false);
				continue;
			}

			if (localIndex < _items.Count)
			{
				_items[localIndex].Init((i + 1).ToString(), data.scores[i].name, data.scores[i].score.ToString(), data.index == i);
			}
			else
			{
				_items.Add(Instantiate(_itemPrefab, _leaderboardScroll.content)
					.Init((i + 1).ToString(), data.scores[i].name, data.scores[i].score.ToString(), data.index == i));
			}

			if (data.index == i)
			{
				// myPlace is a row index, not a rank. A player whose score is in the top places
				// leaves it at -1, so no scroll happens.
				myPlace = localIndex;
			}

			localIndex++;
		}

		// Rows past localIndex are destroyed from the end backwards so that RemoveAt does not
		// shift the indices still to visit.
		for (var i = _items.Count - 1; i >= localIndex; i--)
		{
			Destroy(_items[i].gameObject);
			_items.RemoveAt(i);
		}

		// When the player is not in the returned scores but has a name, a "..." spacer and a "???"
		// row with ten times the stored best score are appended and scrolled to; later loads reuse
		// these two rows like any other.
		if (data.index < 0 && !string.IsNullOrEmpty(PlayerProfile.UserName))
		{
			_items.Add(Instantiate(_itemPrefab, _leaderboardScroll.content)
					.Init(string.Empty, "...", string.Empty, false));

			_items.Add(Instantiate(_itemPrefab, _leaderboardScroll.content)
					.Init("???", PlayerProfile.UserName, (10 * PlayerProfile.BestScore).ToString(), true));
			myPlace = _items.Count - 1;
		}

		if (myPlace >= 0)
			StartCoroutine(SetScrollPositionToMyPlace(myPlace));
	}

	private IEnumerator SetScrollPositionToMyPlace(int myPlace)
	{
		// Waits one frame before reading the row's local position, then shifts the content by that
		// row's local y.
		yield return null;
		_leaderboardScroll.content.localPosition = Vector3.down * _items[myPlace].transform.localPosition.y;
	}

	private void ScrollActive(bool scrollActive)
	{
		_leaderboardScroll.gameObject.SetActive(scrollActive);
		_waitingAnim.SetActive(!scrollActive);
	}
}
