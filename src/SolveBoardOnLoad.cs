/* Place on a persisted game object to solve every board on load. */
using System.Collections;
using UnityEngine;

public class SolveBoardOnLoad : MonoBehaviour
{
    public SolveBoardOnLoad()
    {

    }

    /// <summary>
    /// Survives scene loads and subscribes to the static board-loaded event, so every loaded board
    /// is solved. OnDestroy removes the handler, so the event no longer calls into this destroyed
    /// component.
    /// </summary>
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        LevelBuilder.boardLoadedEvent += StartSolving;
    }

    private void OnDestroy()
    {
        LevelBuilder.boardLoadedEvent -= StartSolving;
    }

    private void StartSolving()
    {
        StartCoroutine(Solve());
    }

    /// <summary>
    /// Asks for a single solution and polls once per frame until the worker thread clears. It then
    /// replays the first solution on the live board, or shows an alert when none was found.
    /// </summary>
    IEnumerator Solve()
    {
        Debug.Log("Solving board!");
        BoardData data = LevelSequenceController.controller.CurrentLevelData;
        var solver = new LevelSolutionsCounter();
        solver.Run(data, 1);

        while(!solver.IsReady)
        {
            Debug.Log("Board is not ready");
            yield return new WaitForEndOfFrame();
        }

        if(solver.ConstrainedNumSolutions > 0)
        {
            Board.board.StartCoroutine(
                ShowSolution(
                    Board.board, 
                    solver.GetSolutions().GetSolutions()[0]
                    )
                );
        }
        else
        {
            Alert.ShowInfoAlert(
                "NO SOLUTIONS",
                "This board does not appear to have any solutions. If you can solve it, let Sam know his solver is broken. If you can't solve it, let Alex know his levels are not solveable.",
                "Lols"
                );
        }
    }

    /// <summary>
    /// Each SolvedBoard read returns a fresh clone, and identifiers survive cloning, so the moved
    /// object is found there. Its coordinates pick the matching dispenser on the live board. Moves
    /// start half a second apart.
    /// </summary>
    IEnumerator ShowSolution(Board board, BoardDataSolver.LevelSolution solution)
    {
        var moves = solution.SolvedBoard.MoveHistory;

        foreach (var move in moves)
        {
            // Find cell
            var cell = solution.SolvedBoard.GetObjectById(move.ObjectIdentifier).Cell;
            
            // Get dispenser
            Dispenser dispenser = ((Cell)board.GetCell(cell.row, cell.col)).GetCellObject<Dispenser>();

            if(dispenser != null)
            {
                Debug.Log(
                    string.Format("Activate[{0}x{1}] in dir {2}", cell.row, cell.col, move.Direction)
                    );

                dispenser.ActivateInDirection(move.Direction, 0.25f);
            }

            yield return new WaitForSeconds(0.5f);
        }

    }
}
