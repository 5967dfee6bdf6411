/*
 * Builds one Level Select button and keeps the outline highlight consistent across all buttons.
 * Init stores the sequence and level index, then sets the sash, background, difficulty badge and
 * number label. It takes the sequence's stored thumbnail, or builds one from the board, and hands
 * it to BuildIcon, which scales a quad and puts the texture on this button's own material. Two
 * static fields are shared by every button: OnPress, Update and CheckToHighlightPrevious use them
 * to move the outline to a pressed button and give it back to the last-played button when the
 * panel is dragged. OnClick opens the level stored by Init, and OnDestroy frees what the button
 * created.
 */
using System.Collections.ObjectModel;
using UnityEngine;
/// <summary>
/// Controls button on the Level Select screen.
/// Buttons are instantiated programaticaly (level select screen) and on creation we create a preview 
/// texture for the board that the buttons represents.
/// </summary>
public class LevelSelectButton: MonoBehaviour
{
    public UISprite background;
    public UITexture icon;
    public UISprite completedIndicator;
    public UISprite sash;
    public UILabel label;
    public UISprite outline;
    public UISprite difficulty;
    public CenterChildrenAroundPoint sashContent;    
    public LevelSequenceColors sequenceColors;  
    public string[] difficultySpriteNames = new string[] { "Easy", "Mid", "Hard", "SuperHard" };
    public string seenSpriteName = "levelSelectActive";
    public string unseenSpriteName = "levelSelectInactive";

    /// <summary>
    /// BuildIcon interpolates the icon size between these two bounds; the lower one is not assigned
    /// in this class, so it keeps its default of zero.
    /// </summary>
    float minMustFitSize;
    float maxMustFitSize = 85;

    LevelSequence sequence; // the sequence this boardData belongs to
    int levelIndex; // index in the above sequence that this button activates

    Material iconMaterial;
    Texture2D builtThumbnail;

    /// <summary>
    /// Pixel colours for usable cells: light for a cell with a dispenser, dark for any other usable
    /// cell, both at alpha 180.
    /// </summary>
    static Color32 lightColor = new Color32(255, 246, 203, 180);
    static Color32 darkColor = new Color32(69, 19, 29, 180);

    /// <summary>
    /// Shared by all buttons: previous is the last-played level's button set in Init, and current
    /// is the button showing the outline now.
    /// </summary>
    static LevelSelectButton currentHighlightedLevelSelectButton = null;
    static LevelSelectButton previousHighlightedLevelSelectButton = null;

    public void Init(LevelSequence sequence, int levelIndex, bool hasCompleted, bool highlighted, bool wasPreviouslyPlayed, BoardData.DifficultyRatingType difficultyRating)
    {
        int levelId = sequence.boardData[levelIndex].data.LevelId;
        Color tintColour = sequenceColors.GetBadgeColorForSequence(sequence);

        bool hasSeenLevel = UserData.HasSeenLevel(levelId);

        if (completedIndicator != null)
        {
            completedIndicator.enabled = hasCompleted;
        }
        
        sash.enabled = !hasSeenLevel;
        sash.color = tintColour;

        // Completed or highlighted levels get the active sprite tinted with the sequence colour;
        // all others get the inactive sprite in white.
        background.spriteName = (hasCompleted || highlighted) ? seenSpriteName : unseenSpriteName;
        background.color = (hasCompleted || highlighted) ? tintColour : Color.white;

        this.sequence = sequence;
        this.levelIndex = levelIndex;
        BoardData boardData = sequence.boardData[levelIndex].data;
        Texture2D thumbnail = sequence.boardData[levelIndex].thumbnail;

        // The last-played button starts outlined and becomes both the previous and the current
        // highlight.
        if (wasPreviouslyPlayed && outline != null)
        {
            outline.enabled = true;
            previousHighlightedLevelSelectButton = this;
            currentHighlightedLevelSelectButton = this;
        }

        if(difficulty != null)
        {
            switch(difficultyRating)
            {
                case BoardData.DifficultyRatingType.EASY:
                case BoardData.DifficultyRatingType.MID:
                case BoardData.DifficultyRatingType.HARD:
                case BoardData.DifficultyRatingType.SUPER_HARD:

                    // The rating's numeric value minus one indexes difficultySpriteNames, so value
                    // 1 picks "Easy" and value 4 picks "SuperHard".
                    difficulty.spriteName = difficultySpriteNames[(int)difficultyRating-1];
                    difficulty.enabled = true;
                    break;

                default:
                    {
                        difficulty.enabled = false;

                        if (Debug.isDebugBuild)
                        {
                            Debug.LogWarning(sequence.Name + " : " + (levelIndex + 1) + " does not contain a valid difficulty rating!");
                        }
                    }
                    break;
            }
        }

        // The label is one-based, so index 0 shows "1".
        label.text = (levelIndex + 1).ToString();

        // When the sequence holds no stored thumbnail, one is built from the board; the texture
        // made here is not kept in the sequence, so OnDestroy frees it.
        if (thumbnail == null)
        {
            thumbnail = builtThumbnail = CreateTextureFromBoardData(boardData);
        }

        if (sashContent != null)
        {
            sashContent.CenterChildren();
        }

        BuildIcon(boardData, thumbnail, Color.white);
    }

    /// <summary>
    /// Returns true only while a UIDragPanelContents on this object reports that its panel has
    /// started dragging; without that component it counts as no drag.
    /// </summary>
    private bool DidParentDraggablePanelDrag()
    {
        UIDragPanelContents parentDraggablePanel = GetComponent<UIDragPanelContents>();
        if (parentDraggablePanel != null)
        {
            if (parentDraggablePanel.draggablePanel.dragStarted)
                return true;
        }

        return false;
    }

    public Color GetOverlayColour()
    {
        return sequenceColors.GetBadgeColorForSequence(sequence);
    }
    
    public void EnableOutline()
    {
        if (outline != null)
        {
            outline.enabled = true;
        }
    }

    public void DisableOutline()
    {
        if (outline != null)
        {
            outline.enabled = false;
        }
    }

    protected void OnPress(bool isPressed)
    {
        if (outline != null)
        {
            // The previous button ignores presses, so its outline is never removed by pressing it.
            if (previousHighlightedLevelSelectButton == this)
            {
                return;
            }
            else if (isPressed)
            {
                // A press on any other button takes the outline from the previous button and gives
                // it to this one; a release then decides whether to give it back.
                if (previousHighlightedLevelSelectButton != null)
                {
                    previousHighlightedLevelSelectButton.DisableOutline();
                }

                outline.enabled = true;
                currentHighlightedLevelSelectButton = this;
            }
            else
            {
                CheckToHighlightPrevious();
            }
        }
    }

    /// <summary>
    /// After a drag, the pressed button's outline is dropped and the previous button is outlined
    /// again; without a drag the pressed button keeps it.
    /// </summary>
    private void CheckToHighlightPrevious()
    {
        if (DidParentDraggablePanelDrag())
        {
            if (currentHighlightedLevelSelectButton != null)
            {
                currentHighlightedLevelSelectButton.DisableOutline();
                currentHighlightedLevelSelectButton = null;
            }

            if (previousHighlightedLevelSelectButton != null)
            {
                previousHighlightedLevelSelectButton.EnableOutline();
            }
        }
    }

    /// <summary>
    /// Runs every frame while this button is outlined, so a drag that starts after the press still
    /// hands the outline back to the previous button.
    /// </summary>
    protected void Update()
    {
        if (outline != null && outline.enabled)
        {
            if (previousHighlightedLevelSelectButton == this)
            {
                return;
            }
            else
            {
                CheckToHighlightPrevious();
            }
        }
    }

    protected void OnClick()
    {
        // A drag that ends over a button does not open its level.
        if(DidParentDraggablePanelDrag())
            return;

        if (MenuManager.MenuInputEnabled)
        {
            MenuManager.GotoGame(sequence, levelIndex, false);
        }
    }

    /// <summary>
    /// Each side is rounded up to a power of two and the board is centred in it, with rows on y and
    /// columns on x. For 5 rows and 7 columns the texture is 8 by 8, rowOffset is (8-5)/2 = 1 and
    /// colOffset is 0.
    /// </summary>
    public static Texture2D CreateTextureFromBoardData(BoardData boardData)
    {
        int rows = Mathf.NextPowerOfTwo(boardData.Rows);
        int cols = Mathf.NextPowerOfTwo(boardData.Cols);
        int rowOffset = (rows - boardData.Rows) / 2;
        int colOffset = (cols - boardData.Cols) / 2;

        Texture2D texture = new Texture2D(cols, rows, TextureFormat.ARGB32, false);

        // Init image to clear colour (important since we may not fully fill if board if not square)
        for (int r = 0; r < rows; r++)
        {
            for (int c = 0; c < cols; c++)
            {
                texture.SetPixel(c, r, Color.clear);
            }
        }

        // Draw the board data at the center of our pow2 square image
        for (int br = 0; br < boardData.Rows; br++)
        {
            for (int bc = 0; bc < boardData.Cols; bc++)
            {
                CellData cd = boardData.GetCellData(br, bc);
                // Unusable cells stay clear.
                if (cd.Useable)
                {
                    ReadOnlyCollection<CellObjectData> cod = cd.CellObjects;
                    Color32 color = HasDispenser(cod) ? lightColor : darkColor;
                    texture.SetPixel(colOffset + bc, rowOffset + br, color);
                }
            }
        }

        // Point filtering keeps every cell a hard-edged pixel, and clamping stops the edge pixels
        // from wrapping; Apply uploads the pixels set above.
        texture.filterMode = FilterMode.Point;
        texture.wrapMode = TextureWrapMode.Clamp;
        texture.Apply();

        return texture;
    }

    // Show the texture on a gameobject (simple primitive like quad) in the chosen colour.
    private void BuildIcon(BoardData boardData, Texture2D texture, Color32 tintColour)
    {

        int rows = Mathf.NextPowerOfTwo(boardData.Rows);
        int cols = Mathf.NextPowerOfTwo(boardData.Cols);

        // scale the board to meet the size 

        float boardSizeRatio = Mathf.Max((boardData.Rows / 8f), (boardData.Cols / 6f));
        // Handle larger boards
        float size = Mathf.Lerp(minMustFitSize, maxMustFitSize, Mathf.Clamp01(boardSizeRatio));

        float xScale, yScale;
        // The scale is chosen so the board's longer side spans size and the power-of-two padding
        // extends past it; cells stay square at size over the longer side. For 5 rows and 7
        // columns the else branch gives xScale = size*8/7 and yScale = xScale*8/8.
        if (boardData.Rows > boardData.Cols)
        {
            float rowRatio = (rows * 1.0f) / boardData.Rows;
            yScale = size * rowRatio;
            xScale = yScale * ((cols * 1.0f) / rows);
        }
        else
        {
            float colRatio = (cols * 1.0f) / boardData.Cols;
            xScale = size * colRatio;
            yScale = xScale * ((rows * 1.0f) / cols);
        }

        // When the padding rows or columns are odd, the board sits half a cell off centre, and
        // this shifts the icon back by half a cell.
        // A cell is size over the longer side on both axes.
        float cellSize = size / Mathf.Max(boardData.Rows, boardData.Cols);
        // For 5 rows and 7 columns at size 85, cellSize is 85/7 ≈ 12.14, so the y offset is about
        // 6.07 and the x offset is 0.
        float centeringYOffset = ((rows - boardData.Rows) % 2) * 0.5f * cellSize;
        float centeringXOffset = ((cols - boardData.Cols) % 2) * 0.5f * cellSize;

        // The offset is added to the icon's existing local position rather than replacing it.
        icon.transform.localPosition = icon.transform.localPosition + new Vector3(centeringXOffset, centeringYOffset, 0);
        icon.transform.localScale = new Vector3(xScale, yScale, 1);

        // The material is created once per button, reused on later calls, and destroyed in
        // OnDestroy.
        if (iconMaterial == null)
        {
            Shader shader = Shader.Find("Unlit/Transparent Colored");
            iconMaterial = new Material(shader);
        }

        iconMaterial.name = "Puzzle Icon";
        iconMaterial.mainTexture = texture;
        // Init passes white, so the thumbnail's own colours show unchanged.
        iconMaterial.color = tintColour;

        icon.material = iconMaterial;
    }

    /// <summary>
    /// Only objects this button created are destroyed; builtThumbnail is set only when Init built a
    /// texture, so the sequence's stored thumbnails are left alone.
    /// </summary>
    void OnDestroy()
    {
        if (iconMaterial != null)
        {
            Destroy(iconMaterial);
        }
        iconMaterial = null;
        if (builtThumbnail != null)
        {
            Destroy(builtThumbnail);
        }
    }

    /// <summary>
    /// Returns true at the first object of one of the three dispenser types, and false for an empty
    /// collection.
    /// </summary>
    private static bool HasDispenser(ReadOnlyCollection<CellObjectData> cellObjectData)
    {
        foreach (CellObjectData cell in cellObjectData)
        {
            if (cell.Type == CellObjectType.FireWallDispenser ||
                cell.Type == CellObjectType.LeapDispenser ||
                cell.Type == CellObjectType.TractorWallDispenser)
            {
                return true;
            }
        }

        return false;
    }
}
