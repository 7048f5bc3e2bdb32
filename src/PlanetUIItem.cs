using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one planet in a planet list. Planets past the player's progress get a cap image and hide
/// their main graphic. Init sets the sprites and number, and the check runs again each time the
/// object is re-enabled.
/// </summary>
public class PlanetUIItem : MonoBehaviour
{
    #region Inspector fields

    [SerializeField] private Image _graphics;
    [SerializeField] private Image _shadow;
    [SerializeField] private Image _cap;

    #endregion

    #region Fields

    /// <summary>
    /// Guards OnEnable so the check does not run before Init has given a planet number.
    /// </summary>
    private bool _inited;
    private int _planetNumber;

    #endregion

    #region Unity

    private void OnEnable()
    {
        if (_inited)
        {
            CheckCapVisible();
        }
    }

    #endregion

    public void Init(GalaxiesProperties.Planet planetInfo, int planetNumber)
    {
        _graphics.sprite = planetInfo.PlanetImage;
        // The shadow uses the same planet sprite and is not toggled by the cap check.
        _shadow.sprite = planetInfo.PlanetImage;
        _cap.sprite = planetInfo.PlanetCapImage;
        _planetNumber = planetNumber;

        _inited = true;
        CheckCapVisible();
    }

    private void CheckCapVisible()
    {
        // Example: with 3 planets passed, planet 4 shows its cap and hides its graphic, while
        // planet 3 shows its graphic.
        _cap.gameObject.SetActive(_planetNumber > PlayerProfile.PassedPlanetsCount);
        _graphics.gameObject.SetActive(!_cap.gameObject.activeSelf);
    }
}
