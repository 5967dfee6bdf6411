using UnityEngine;
using System.Collections;

/// <summary>
/// Controls instantiating the LevelSelectButtons on the Level Select page 
/// according with the loded level sequence.
/// </summary> 
public class LevelSelectScreen : MonoBehaviour
{
    const int COLS = 3;
    public LevelSelectButton buttonPrefab;
    public UIPanel buttonPanel;
    public UISprite completionTickPrefab;
    public GameObject railsPrefab;

    private LevelSelectButton[] buttons;
    public Vector3 tickPosition = new Vector3(20, -40, 0);
    public Vector3 tickScale = new Vector3(55.75f, 44, 1);

    private int numRails = -1;

    public void Load(LevelSequence levelSequence, int lastPlayedLevelId, int packNumber)
    {
        // we need to ensure the current level sequence is set before we build the buttons
        LevelSequenceController.SetLevelSequence(levelSequence);

        // Update our title in case it has changed
        GetComponent<MenuObject>().OverrideTitle(levelSequence.Name, packNumber.ToString() + ".");

        GetComponent<MenuObject>().SetActiveSequence(levelSequence);

        // Create a button for each board data in the level sequence
        int numBoards = levelSequence.boardData.Length;
        buttons = new LevelSelectButton[numBoards];

        int col = 0;
        int row = 0;

        Vector2 offset = new Vector2(127, 10);
        Vector2 cellSize = new Vector2(127, 167);

        for (int i = 0; i < numBoards; i++)
        {
            Vector2 position = new Vector3(col * cellSize.x + offset.x, row * cellSize.y + offset.y, -10);

            // Create (instantiate) a level select button
            LevelSelectButton buttonClone = Instantiate(buttonPrefab) as LevelSelectButton;
            buttonClone.transform.parent = buttonPanel.transform;
            buttonClone.transform.localScale = Vector3.one;
            buttonClone.transform.localPosition = position;

            // This advances after the position is set, so up to COLS + 1 buttons share one row;
            // MakeGridCompatible then repositions them through UIGrid anyway.
            if (++col > COLS)
            {
                col = 0;
                row++;
            }

            // store our button clone in an array for easier access later
            buttons[i] = buttonClone;

            // Figure out if we have completed this level, and set the color based on the level sequence
            int levelId = levelSequence.boardData[i].data.LevelId;
            BoardData.DifficultyRatingType difficultyRating = levelSequence.boardData[i].data.DifficultyRating;
            buttonClone.Init(levelSequence, i, UserData.HasCompletedLevel(levelId), false, levelId == lastPlayedLevelId, difficultyRating);
        }

        // The grid decides the final positions, per-line count and button scale from the screen
        // size, so it runs after every button exists.
        buttonPanel.GetComponentInChildren<MakeGridCompatible>().Initialise(buttons);

        BuildRails();
    }

    public LevelSelectButton GetButton(int index)
    {
        return buttons[index];
    }

    IEnumerator DelayedSetScroll(int index)
    {
        // The wait lets the grid and panel finish their layout before the scroll amount is set.
        yield return new WaitForEndOfFrame();
        UIGrid grid = GetComponentInChildren<UIGrid>();
        UIDraggablePanel dragPanel = GetComponentInChildren<UIDraggablePanel>();

        // Rows are counted from one; the first row always scrolls to the top, and the last row
        // gives a full scroll.
        int row = (index / grid.maxPerLine) + 1; 
        int numRows = Mathf.CeilToInt((float)buttons.Length / grid.maxPerLine);
        float scrollPercent = (float)row / numRows;
        if (row <= 1)
        {
            scrollPercent = 0;
        }

        dragPanel.SetDragAmount(0.5f, scrollPercent, false);
    }

    public void ScrollTo(int index)
    {
        StartCoroutine(DelayedSetScroll(index));
    }

    private void BuildRails()
    {
        UIGrid gridComponent = GetComponentInChildren<UIGrid>();
        if (gridComponent != null)
        {
            if (numRails != gridComponent.maxPerLine)
            {
                numRails = gridComponent.maxPerLine;
            }
            float w = gridComponent.cellWidth;
            // Rails are centred on the grid columns; with 3 columns of width w they sit at -w, 0
            // and w.
            float left = -(numRails / 2.0f) * w + w/2;
            const float SCALE = 4.0f;
            // More columns give thinner rails, so 4 columns use scale 1 and 2 columns use scale 2.
            float scale = SCALE / numRails;
            for (int i = 0; i < numRails; i++)
            {
                GameObject newRail = Instantiate(railsPrefab) as GameObject;
                newRail.transform.parent = this.transform;
                newRail.transform.localScale = Vector3.one * scale;
                newRail.transform.localPosition = new Vector3(left + (w*i), 0, -1);
            }
        }
    }
}
