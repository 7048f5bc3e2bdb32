/*
 * A ScrollRect that sizes grid cells so a set number of rows and columns fills the viewport, and
 * can snap horizontally to one child at a time. Start sizes the cells, caches the children when
 * snapping is on, and after the frame ends jumps to DefaultChildIndex. Ending a drag picks a
 * child, tweens content to it and raises OnSnapToChild. Pressing, releasing or starting a drag
 * kills any running tween.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

[AddComponentMenu("Custom/UI Scroll Rect", 1)]
public class UIScrollRect : UnityEngine.UI.ScrollRect, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// The no-op default lets SlideToChild raise the event with no subscribers.
    /// </summary>
    public event System.Action<int> OnSnapToChild = (i) => { };

    public UnityEngine.UI.GridLayoutGroup Grid;

    public bool SnapToChild = false;
    public int DefaultChildIndex = 0;
    public int ContentRowsCount = 1;
    public int ContentColomnsCount = 1;

    private RectTransform[] _contentChilds;
    private int _childIndex;

    protected override void Start()
    {
        base.Start();
        SetGridCellSize();
        SetContentChilds();
        StartCoroutine(SetContentToDefaultElement());
    }

    public void SetGridCellSize()
    {
        RectTransform rt = GetComponent<RectTransform>();
        // For width 1000, spacing.x 20 and 3 columns, each cell is (1000 - 40) / 3 = 320 wide.
        Grid.cellSize = new Vector2((rt.rect.width - Grid.spacing.x * (ContentColomnsCount - 1)) / ContentColomnsCount, (rt.rect.height - Grid.spacing.y * (ContentRowsCount - 1)) / ContentRowsCount);
    }

    private void SetContentChilds()
    {
        if (!SnapToChild)
            return;

        // Children are cached once at Start, so any added later are not snap targets.
        _contentChilds = new RectTransform[content.childCount];

        for (int i = 0; i < _contentChilds.Length; i++)
        {
            _contentChilds[i] = content.GetChild(i).GetComponent<RectTransform>();
        }
    }

    System.Collections.IEnumerator SetContentToDefaultElement()
    {
        // Waiting for the end of the frame lets the layout position the children before their x
        // values are read.
        yield return new WaitForEndOfFrame();
        if (SnapToChild && DefaultChildIndex < _contentChilds.Length)
        {
            // Content is moved by the negative of the child's x, which puts that child where the
            // first child starts.
            content.localPosition = Vector3.left * _contentChilds[DefaultChildIndex].localPosition.x;
            _childIndex = DefaultChildIndex;
        }
    }
    
    public void OnPointerDown(PointerEventData eventData)
    {
        DOTween.Kill(content);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        DOTween.Kill(content);
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        DOTween.Kill(content);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        SnapToElement(eventData.delta);
    }

    private void SnapToElement(Vector2 dir)
    {
        if (!SnapToChild)
            return;

        int index = 0;

        // A flick with more than 1 unit of horizontal delta on the final drag event moves one
        // child against its sign. For example, at index 2 with delta.x 5, the target becomes 1.
        // The result is clamped to the valid range.
        if (Mathf.Abs(dir.x) > 1)
        {
            index = Mathf.Clamp(_childIndex - (int)Mathf.Sign(dir.x), 0, _contentChilds.Length - 1);
        }
        else
        {
            // A slow release picks whichever of the current child and its two neighbours has an x
            // closest to the content's absolute offset.
            int startIndex = Mathf.Clamp(_childIndex - 1, 0, _contentChilds.Length - 1);
            int endIndex = Mathf.Clamp(_childIndex + 1, 0, _contentChilds.Length - 1);

            float min = Mathf.Infinity;

            for (int i = startIndex; i <= endIndex; i++)
            {
                float val = Mathf.Abs(Mathf.Abs(content.localPosition.x) - _contentChilds[i].localPosition.x);
                if (min > val)
                {
                    min = val;
                    index = i;
                }
            }
        }

        SlideToChild(index, true);
    }

    private void SlideToChild(int index, bool slide)
    {
        // When slide is false the method returns without changing the index or moving.
        if (!slide)
            return;

        DOTween.Kill(content);

        _childIndex = index;
        // The tween lasts 0.5 s. OnSnapToChild is raised right away with the new index, not when
        // the tween ends.
        content.DOLocalMoveX(-_contentChilds[index].localPosition.x, 0.5f);
        OnSnapToChild(_childIndex);
    }
}
