/*
 * Marks a board cell as a portal: it adds itself to its nearest cell on initialisation and removes
 * itself on reset if still present. Its pair id is exposed through both Height and PairId, and
 * LeapDispensed treats a step between two portal cells with equal Height as a teleport. Crush and
 * Hide only log an error in debug builds. Setting PairId tints the sprite yellow for 2, cyan for 3
 * and magenta for anything else.
 */
using UnityEngine;
using SmoothMoves;

public class PortalBlock : CellObject
{
    public SmoothMoves.Sprite sprite;

    private Cell cell;
    private int pairId;

    public override CellObject.SavedState GetSavedState()
    {
        return new CellObject.SavedState(this);
    }

    public override void RestoreSavedState(CellObject.SavedState state) {}

    public override void Crush()
    {
        if (Debug.isDebugBuild)
        {
            Debug.LogError("Crushing an item that cannot be crushed!");
        }
    }

    public override void Hide()
    {
        if (Debug.isDebugBuild)
        {
            Debug.LogError("Hiding an item that cannot be hidden!");
        }
    }

    public override CellObjectType type
    {
        get { return CellObjectType.PortalBlock; }
    }

    public override CellDirection PushDirection
    {
        get { Debug.LogError("Portal Block has no push direction!"); return CellDirection.Invalid; }
    }

    /// <summary>
    /// Setting Height changes the pair id without retinting the sprite. Only the PairId setter
    /// tints.
    /// </summary>
    public override int Height
    {
        get { return pairId; }
        set { pairId = value; }
    }

    public override bool Crushed
    {
        get { return false; }
    }

    public override bool IsHidden
    {
        get { return false; }
    }

    protected override void DoInitialisation()
    {
        cell = GetClosestCell();
        cell.AddCellObject(this);
    }

    protected override void DoReset()
    {
        if (cell != null && cell.Contains(this))
        {
            cell.RemoveCellObject(this);
        }
    }

    public int PairId
    {
        get { return pairId; }
        set
        {
            pairId = value;

            Color color = Color.magenta;
            switch (pairId) {
                case 2:
                    color = Color.yellow;
                    break;
                case 3:
                    color = Color.cyan;
                    break;
                default:
                    break;
            }

            sprite.SetColor(color);
        }
    }

    public Cell CurrentCell
    {
        get { return cell; }
    }
}
