/*
 * Lays out its active children in a grid of cells, row by row (columns 0 keeps one row), centred
 * on the group; RebuildLayout places them again after children were added or removed.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIAdvancedLayoutGroup : MonoBehaviour
{
    public Vector2 cellSize = new Vector2(100f, 100f);
    public Vector2 spacing = new Vector2(10f, 10f);
    public int columns;

    public void RebuildLayout()
    {
        var children = new List<RectTransform>();
        foreach (Transform child in transform)
        {
            RectTransform rect = child as RectTransform;
            if (rect != null && child.gameObject.activeSelf)
            {
                children.Add(rect);
            }
        }
        if (children.Count == 0)
        {
            return;
        }
        int perRow = columns > 0 ? columns : children.Count;
        int rows = (children.Count + perRow - 1) / perRow;
        float stepX = cellSize.x + spacing.x;
        float stepY = cellSize.y + spacing.y;
        for (int i = 0; i < children.Count; i++)
        {
            int row = i / perRow;
            int column = i % perRow;
            int inRow = Mathf.Min(perRow, children.Count - row * perRow);
            children[i].sizeDelta = cellSize;
            children[i].anchoredPosition = new Vector2(
                (column - (inRow - 1) * 0.5f) * stepX,
                ((rows - 1) * 0.5f - row) * stepY);
        }
    }
}
