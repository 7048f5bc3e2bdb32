/*
 * A fuel-star pickup that reports collection through a static event carrying its position, galaxy
 * body, direction value and animation flag. Stars collected without animation also notify the game
 * manager directly. Deactivation either hides the star at once or first fades it and scales it up.
 */
using UnityEngine;
using DG.Tweening;

// Game - Ship Fuel
public class Star : PickUpBase {

  public static event System.Action<Vector2, GalaxyBodyBase, int, bool> OnCollect =
    (Vector2 pos, GalaxyBodyBase p, int d, bool a) => { };

  private int _bigStarDirection;
  private GalaxyBodyBase _galaxyBody;
  private bool _collectWithAnimation = false;

  protected override void OnEnable() {
    base.OnEnable();
    var animator = GetComponent<Animator>();

    if (animator) {
      // A random start time keeps stars from animating in step with each other.
      animator.Play("Coin", 0, Random.value);
    }
  }  

  public Star Init(GalaxyBodyBase galaxyBody, int bigStarDirection, bool collectWithAnimation) {
    _collectWithAnimation = collectWithAnimation;
    _bigStarDirection = bigStarDirection;
    _galaxyBody = galaxyBody;
    ActivateColliders();
    return this;
  }

  public Vector2 GraphicsSize() {
    return _graphics.size.MultiplyWith(transform.localScale.ToVector2());
  }

  protected override void PickUp() {
    OnCollect.Invoke(transform.position, _galaxyBody, _bigStarDirection, _collectWithAnimation);

    if (!_collectWithAnimation)
      DefaultObject<IGameManager>.Value.StarCollected();

    base.PickUp();
  }

  public override void Deactivate(bool useTween) {
    // Animated collection, or a call without a tween, hides the star at once; otherwise it fades
    // over 0.25 s while doubling in scale over 0.3 s, then hides.
    if(_collectWithAnimation || !useTween) {

      _collecting = false;    
      gameObject.SetActive(false);
    }
    else {
      _graphics.DOFade(0f, 0.25f);
      _shadow.DOFade(0f, 0.25f);
      transform.DOScale(_defaultScale * 2f, 0.3f)
      .OnComplete(() => {
        _collecting = false;
        gameObject.SetActive(false);      
      });
    }

    _collectWithAnimation = false;    
    base.Deactivate(useTween);
  }
}
