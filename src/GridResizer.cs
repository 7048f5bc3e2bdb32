/*
 * Sizes the grid's cells once, one frame after start, so the set number of columns and rows plus
 * spacing exactly fill the target rectangle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GridResizer : MonoBehaviour
{
  [SerializeField]
  private RectTransform _rectTarget = null;
  [SerializeField]
  private GridLayoutGroup _grid = null;
  [SerializeField]
  [Range(1, 10)]
  private int _rowCount = 1;
  [SerializeField]
  [Range(1, 10)]
  private int _colomnsCount = 1;

  IEnumerator Start()
  {
    yield return null;

    RecalculateGridSize();
  }

  private void RecalculateGridSize()
  {
    // Example: width 300, spacing.x 10 and 3 columns give (300 - 20) / 3 ≈ 93.3 per cell.
    if (_grid)
      _grid.cellSize = new Vector2((_rectTarget.rect.width - _grid.spacing.x * (_colomnsCount - 1)) / _colomnsCount, (_rectTarget.rect.height - _grid.spacing.y * (_rowCount - 1)) / _rowCount);
  }
}
