/*
 * Forwards Unity EventSystem pointer callbacks (enter, exit, begin drag, drag, end drag, click) to
 * UnityEvents that can be set up in the inspector, so listeners can be wired in the editor or in
 * code without subclassing. Each interface method invokes the matching serialized PointerEvent
 * with the same PointerEventData it received. The public properties expose those events so
 * listeners can be added at runtime.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

public class PointerOnObject : MonoBehaviour,
    IPointerEnterHandler,
    IPointerExitHandler,
    IBeginDragHandler,
    IDragHandler,
    IEndDragHandler,
    IPointerClickHandler
{
    /// <summary>
    /// FormerlySerializedAs lets scenes and prefabs saved under the older field names keep their
    /// inspector-assigned listeners after the rename to the m_ prefixed fields.
    /// </summary>
    [FormerlySerializedAs("onPointerEnter")] [SerializeField] private PointerEvent m_OnPointerEnter = new PointerEvent();

    [FormerlySerializedAs("onPointerExit")] [SerializeField] private PointerEvent m_OnPointerExit = new PointerEvent();

    [FormerlySerializedAs("onBeginDrag")] [SerializeField] private PointerEvent m_OnBeginDrag = new PointerEvent();

    [FormerlySerializedAs("onDrag")] [SerializeField] private PointerEvent m_OnDrag = new PointerEvent();

    [FormerlySerializedAs("onEndDrag")] [SerializeField] private PointerEvent m_OnEndDrag = new PointerEvent();

    [FormerlySerializedAs("onClick")] [SerializeField] private PointerEvent m_OnClick = new PointerEvent();

    /// <summary>
    /// The setters replace the whole event object, so listeners added to the previous instance stop
    /// receiving calls.
    /// </summary>
    public PointerEvent onPointerEnter
    {
        get { return m_OnPointerEnter; }
        set { m_OnPointerEnter = value; }
    }

    public PointerEvent onPointerExit
    {
        get { return m_OnPointerExit; }
        set { m_OnPointerExit = value; }
    }

    public PointerEvent onBeginDrag
    {
        get { return m_OnBeginDrag; }
        set { m_OnBeginDrag = value; }
    }

    public PointerEvent onDrag
    {
        get { return m_OnDrag; }
        set { m_OnDrag = value; }
    }

    public PointerEvent onEndDrag
    {
        get { return m_OnEndDrag; }
        set { m_OnEndDrag = value; }
    }

    public PointerEvent onClick
    {
        get { return m_OnClick; }
        set { m_OnClick = value; }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        onPointerEnter.Invoke(eventData);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        onPointerExit.Invoke(eventData);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        onBeginDrag.Invoke(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        onDrag.Invoke(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        onEndDrag.Invoke(eventData);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        onClick.Invoke(eventData);       
    }


    /// <summary>
    /// Unity needs a concrete, Serializable subclass of the generic UnityEvent to serialize the
    /// field and show it in the inspector.
    /// </summary>
    [System.Serializable]
    public class PointerEvent : UnityEvent<PointerEventData>
    {
    }
}
