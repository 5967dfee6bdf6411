using UnityEngine;

/// <summary> Build a dynamically resizing grid of buttons within a draggable panel </summary>
[RequireComponent(typeof(UIGrid))]
public class MakeGridCompatible : MonoBehaviour
{
    public UIPanel parentPanel;
    public UIDraggablePanel dragPanel;
    public UIGrid grid;

    public float maxActiveAreaWidth = 600.0f;
    public Vector2 cellSize = new Vector2(120.0f, 170.0f);
    public Vector2 minCellBuffer = new Vector2(50.0f, 30.0f);
    public Vector2 minPadding = new Vector2(75.0f, 75.0f);
    public float screenTopOffset = 20.0f;

    // For now we used a manual height and let Unity scale everything to fit
    public int manualHeight = 1024;
    private float heightRatio = 1;

    // For now we hard clamp the scaling of the grid based upon its proximity to each of these ratios.
    // We don't want layouts to drastically distort, so we only do this for games that have extremely
    // aspect ratios.  This is something we can bend on if we find a game that looks too strange.
    public float minHeightRatio = 1;
    public float maxHeightRatio = 1.666667f;

    public void Initialise(LevelSelectButton[] buttons)
    {
        ResizeButtons();
        RescaleButtons(buttons);
    }

    private void RescaleButtons(LevelSelectButton[] buttons)
    {
        foreach (LevelSelectButton btn in buttons)
        {
            btn.transform.localScale = new Vector3(heightRatio, heightRatio, 1);
            UILabel l = btn.GetComponentInChildren<UILabel>();
            l.MakePixelPerfect();
            Vector3 scale = l.transform.localScale;
            // Dividing by the button scale undoes the parent scale, so the number text stays pixel
            // perfect on screen.
            scale.Set(l.transform.localScale.x / heightRatio, l.transform.localScale.y / heightRatio, l.transform.localScale.z);
            l.transform.localScale = scale;
        }
    }

    private void ResizeButtons()
    {

        Vector2 screenSize = ScreenUtil.Size;

        float manualWidth = manualHeight * (screenSize.x / screenSize.y);

        // Small screens give larger ratios, capped at maxHeightRatio; for example 768 pixels high
        // gives 1024 / 768 = 1.33.
        heightRatio = Mathf.Clamp(manualHeight / screenSize.y, minHeightRatio, maxHeightRatio);
        Vector2 buttonSize = (cellSize + minCellBuffer) * heightRatio;
        float totalPadding = minPadding.x * heightRatio * 2;
        float activeAreaWidth = Mathf.Min(manualWidth, maxActiveAreaWidth);

        // One button is taken off first and added back after the floor, so at least one button
        // fits per line even when the area is too narrow.
        float usableArea = activeAreaWidth - totalPadding - buttonSize.x;

        // With ratio 1 and a 600 wide area, (600 - 150 - 170) / 170 = 1.6, which floors to 1, so 2
        // buttons per line.
        int maxPerLine = Mathf.FloorToInt(usableArea / buttonSize.x) + 1;

        float halfWidthOfGrid = ((maxPerLine - 1) * buttonSize.x) * 0.5f;

        grid.maxPerLine = maxPerLine;
        grid.cellWidth = buttonSize.x;
        grid.cellHeight = buttonSize.y;

        // The grid lays cells out from its origin, so moving it left by half its span centres the
        // columns.
        GeometryUtils.SetLocalX(transform, -halfWidthOfGrid);

        grid.Reposition();
    }
}
