/*
 * A planet browser. Initialize builds one page toggle and one scroll page of planet items for each
 * galaxy in the galaxy properties, then shows the first galaxy's image, number and name. When the
 * scroll snaps to a child, that index's galaxy info is shown and its page toggle is turned on.
 * Back hides this window and brings the main menu back from the pool.
 */
using UnityEngine;
using UnityEngine.UI;

public class ViewPlanetsWindow : WindowViewBase {
    [SerializeField] private Button _backBtn;

    [SerializeField] private Image _galaxyImage;
    
    [SerializeField] private Text _galaxyNumber;
    [SerializeField] private Text _galaxyName;

    [Header("Planets")] 
    [SerializeField] private UIScrollRect _planetsScroll;
    [SerializeField] private Transform _galaxyPlanetsHolderPrefab;
    [SerializeField] private PlanetUIItem _planetPrefab;
    
    [Header("Pages")]
    [SerializeField] private ToggleGroup _pagesParent;
    [SerializeField] private Toggle _pagePrefab;

    [SerializeField] private AudioClip _closeClip;
    [SerializeField] private AudioClip _swipeClip;
    
    private GalaxiesProperties _galaxiesProperties;

    /// <summary>
    /// One toggle per galaxy, indexed in step with Galaxies and the scroll's pages.
    /// </summary>
    private Toggle[] _pages;

    public override void Initialize() {
        StartHide(eWindowName.Planets);
        
        _galaxiesProperties = ResourcesHolder.GetGalaxiesProperties();

        _pages = new Toggle[_galaxiesProperties.Galaxies.Length];
        
        for (int i = 0; i < _galaxiesProperties.Galaxies.Length; i++) {
            CreatePage(i);
            CreateGalaxy(i);
        }
        
        // Requires at least one galaxy, because index 0 is read here.
        ChangeGalaxyInfo(0);
        
        _backBtn.onClick.AddListener(Hide);

        _planetsScroll.OnSnapToChild += ChangePage;
    }

    private void Hide() {
        AudioController.PlaySound(_closeClip);
        Hide(eWindowName.Planets);
        UnityPoolManager.Instance.Pop(eWindowName.MainMenu);
    }

    private void OnDestroy() {
        _planetsScroll.OnSnapToChild -= ChangePage;
    }

    private void CreatePage(int index) {
        _pages[index] = Instantiate(_pagePrefab, _pagesParent.transform);
        _pages[index].group = _pagesParent;
        _pages[index].isOn = index == 0;
    }

    private void CreateGalaxy(int galaxyIndex) {
        // Planets go into the holder prefab's first child, not into the holder itself.
        CreatePlanetsInGalaxy(Instantiate(_galaxyPlanetsHolderPrefab, _planetsScroll.content).GetChild(0), galaxyIndex);
    }

    private void CreatePlanetsInGalaxy(Transform parent, int galaxyIndex) {
        for(int i = 0; i < _galaxiesProperties.Galaxies[galaxyIndex].Planets.Length; i++) {
            Instantiate(_planetPrefab, parent)
                .Init(_galaxiesProperties.Galaxies[galaxyIndex].Planets[i], _galaxiesProperties.Galaxies[galaxyIndex].Planets[i].Number);
        }
    }

    private void ChangePage(int index) {
        AudioController.PlaySound(_swipeClip);
        ChangeGalaxyInfo(index);
    }

    private void ChangeGalaxyInfo(int galaxyIndex) {
        _galaxyImage.sprite = _galaxiesProperties.Galaxies[galaxyIndex].GalaxyImage;
        // The number shown is one-based, so index 0 shows 1.
        _galaxyNumber.text = (galaxyIndex+1).ToString();
        _galaxyName.text = _galaxiesProperties.Galaxies[galaxyIndex].GalaxyName;
        
        // Turning a toggle on inside the shared ToggleGroup switches the other pages off.
        _pages[galaxyIndex].isOn = true;
    }
}
