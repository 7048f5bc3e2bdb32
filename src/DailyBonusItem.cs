using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one day of the daily bonus track and animates its collection. Init labels the item "Day n"
/// and stores its index and reward. Each time the object is enabled, UpdateInfo compares that index
/// with the profile's current bonus step. Collect plays a fade-and-check animation, then calls the
/// OnCollect hook, which subclasses override to grant the reward, and then the caller's callback.
/// </summary>
public class DailyBonusItem : MonoBehaviour
{
    #region Inspector fields

    [SerializeField] protected Text _dayText;
    [SerializeField] protected Image _checkmarkIcon;
    [SerializeField] protected Image _blackoutImage;
    [SerializeField] protected Image _background;

    [SerializeField] protected Sprite _defaultBack;
    [SerializeField] protected Sprite _activeBack;

    #endregion

    #region Fields

    protected ViewDailyBonusWindow.DailyBonusReward _reward;
    /// <summary>
    /// Stays -1 until Init assigns the real day index.
    /// </summary>
    protected int _index = -1;

    #endregion

    #region Unity

    protected void OnEnable()
    {
        UpdateInfo();
    }

    #endregion

    public virtual void Init(int index, ViewDailyBonusWindow.DailyBonusReward reward)
    {
        _dayText.text = string.Format("Day {0}", index + 1);

        _index = index;
        _reward = reward;
    }

    protected void UpdateInfo()
    {
        // Example: with step 2, index 2 gets the active background, and indexes 0 and 1 show the
        // blackout and checkmark as past days.
        if(PlayerProfile.DailyBonusStep == _index)
        {
            _background.sprite = _activeBack;
        }
        else
        {
            _background.sprite = _defaultBack;
        }

        _blackoutImage.gameObject.SetActive(PlayerProfile.DailyBonusStep > _index);
        _checkmarkIcon.gameObject.SetActive(PlayerProfile.DailyBonusStep > _index);
    }

    public void Collect(bool collectWithAds, Action callback)
    {
        // Alpha is set to 0 before the overlay is shown, so it fades in from 0 to 0.75 over half a
        // second.
        _blackoutImage.color = _blackoutImage.color.ChangeAlpha(0.0f);
        _blackoutImage.gameObject.SetActive(true);
        _blackoutImage.DOFade(0.75f, 0.5f);

        _checkmarkIcon.color = _checkmarkIcon.color.ChangeAlpha(0.0f);
        // The checkmark starts at 1.5 times its size and shrinks to 1 while it fades in.
        _checkmarkIcon.transform.localScale = Vector3.one * 1.5f;
        _checkmarkIcon.gameObject.SetActive(true);
        _checkmarkIcon.DOFade(1.0f, 0.5f);
        _checkmarkIcon.transform.DOScale(Vector3.one, 0.5f).OnComplete(() =>
        {
            // This tween goes from scale one to scale one, so it only adds half a second before
            // the reward hook and the callback run.
            _checkmarkIcon.transform.DOScale(Vector3.one, 0.5f).OnComplete(() =>
            {
                OnCollect(collectWithAds);
                callback.Invoke();
            });
        });
    }

    /// <summary>
    /// Empty by default; subclasses put their reward granting here.
    /// </summary>
    protected virtual void OnCollect(bool withAds)
    {
        
    }
}
