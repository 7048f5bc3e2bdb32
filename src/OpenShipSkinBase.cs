using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared base for ship unlock buttons. It holds the target ship, the required amount and an
/// optional store product. Both Init overloads store these values before calling OnInited, so
/// subclasses can rely on them in their setup. The empty Unity lifecycle methods exist so
/// subclasses can override them and call base.
/// </summary>
public abstract class OpenShipSkinBase : MonoBehaviour
{
    #region Inspector fields

    [SerializeField] protected Button _button;
    [SerializeField] protected Text _lable;

    #endregion

    protected eShipName _ship;
    /// <summary>
    /// The required amount, such as stars, ads or price. It is a float, and subclasses format or
    /// cast it.
    /// </summary>
    protected float _count;
    protected eStoreProducts _product;

    protected virtual void Awake()
    {

    }

    protected virtual void OnEnable()
    {

    }

    protected virtual void Start()
    {

    }

    protected virtual void OnDisable()
    {

    }

    protected virtual void OnDestroy()
    {

    }

    /// <summary>
    /// The overload without a product leaves _product at its default value.
    /// </summary>
    public virtual void Init(eShipName ship, float count)
    {
        _ship = ship;
        _count = count;

        OnInited();
    }

    public virtual void Init(eShipName ship, float count, eStoreProducts product)
    {
        _ship = ship;
        _count = count;
        _product = product;

        OnInited();
    }

    protected abstract void OnInited();

    /// <summary>
    /// Hides only the button object; this component stays alive.
    /// </summary>
    public void Deactivate()
    {
        _button.gameObject.SetActive(false);
    }
}
