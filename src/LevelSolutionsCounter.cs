/*
 * Runs a solution count on a low-priority background thread and exposes its progress and results
 * to the main thread. Run copies the board and starts CountSolutions, which passes this object to
 * BoardDataSolver.SolveBoard so the search can poll IsThreadFinishing. When the search returns,
 * the thread field is cleared and IsReady turns true. Abort sets that flag and waits for the
 * worker before forcing it to stop.
 */
using System;
using System.Threading;
using UnityEngine;
using Random = UnityEngine.Random;

public class LevelSolutionsCounter : ThreadOwner
{	
	#region FIELDS
	private volatile Thread thread;
	private BoardData board;
    private bool isThreadFinishing;
    private BoardDataSolver.LevelSolutions solutions;
	public int stopAfterSolutionCount = 50;
	/// <summary>
	/// -1 means no finished count yet. While it holds, SolutionCount shows the solver's live
	/// progress.
	/// </summary>
	private int solutionCount = -1;
    private int illegalSolutionCount = -1;
    private int minLeapCount = -1;
    #endregion
	#region PROPERTIES
    public bool IsThreadFinishing
    {
        get { return isThreadFinishing; }
    }
	#endregion	
	#region METHODS

    public bool HasSolutionsForBoard(BoardData board)
    {
        // False until the worker finishes. It is also false when no solution was found, since
        // solutions is stored only when at least one exists.
        return IsReady && this.board != null && this.board.Equals(board) && solutions != null;
    }

    public BoardDataSolver.LevelSolutions GetSolutions()
    {
        return solutions;
    }

    public BoardDataSolver.LevelSolutions GetRunningSolutions(BoardData board)
    {
        return (this.board != null && this.board.Equals(board)) 
            ? BoardDataSolver.Solutions : null;
    }

    public bool HasBoard(BoardData board)
    {
        return this.board != null && this.board.Equals(board);
    }

    public bool IsReady
    {
        get
        {
            return thread == null;
        }
    }
	
	/// <summary>
	/// Ignored while a count is running. The board is cloned so that edits to the caller's board do
	/// not change the search input.
	/// </summary>
	public void Run(BoardData board, int stopAfterSolutionCount)
	{
		if (thread == null)
		{
            solutions = null;
            solutionCount = -1;
            this.stopAfterSolutionCount = stopAfterSolutionCount;
			this.board = board.Clone();
			thread = new Thread(CountSolutions);
			thread.Priority = System.Threading.ThreadPriority.Lowest;
            isThreadFinishing = false;
			thread.Start();
		}		
	}
	
	public void Abort()
	{
        this.solutions = null;
		// Read once: the worker clears the field when it finishes.
		Thread running = thread;
		if (running != null)
		{
            isThreadFinishing = true;
			// Gives the search three seconds to notice the flag before the thread is aborted.
			if (!running.Join(3000))
			{
				Debug.LogError("Failure To abort LevelEditorSolutionsCounter thread. "
					+ "Consider checking thread.IsThreadFinishing more often. "
					+ "Please Restart Unity");
				running.Abort();
			}
			thread = null;	
		}
	}
		
	public int ConstrainedNumSolutions
	{
		get
		{
			return solutionCount <= 0 ? 0 : solutionCount;
		}
	}
	
	/// <summary>
	/// Example: while searching with 12 found and percentComplete 0.4, this reads "12... [40%]".
	/// Once done with the 50-solution limit reached, it reads "50 (3 illegal) + More".
	/// </summary>
	public string SolutionCount
	{
		get
		{
			if (solutionCount == -1)
			{
                if (BoardDataSolver.solutionsInProgress >= 0)
                {
                    return BoardDataSolver.solutionsInProgress.ToString() 
                        + "... [" + BoardDataSolver.GetPercentComplete() + "%]";
                }
				return "UNKNOWN";
			}			
			
			if (solutionCount >= stopAfterSolutionCount)
			{
                return solutionCount.ToString() + " (" + illegalSolutionCount.ToString() + " illegal) + More";
			}
            return solutionCount.ToString() + " (" + illegalSolutionCount.ToString() + " illegal)";
		}
	}

    public int MinLeapCount
    {
        get
        {
            return minLeapCount;
        }
    }

    /// <summary>
    /// Runs on the worker thread. minLeapCount is Int32.MaxValue when nothing is found. Clearing
    /// thread last is what signals completion to IsReady.
    /// </summary>
    private void CountSolutions()
    {
        var solutions = BoardDataSolver.SolveBoard(board, false, stopAfterSolutionCount, this);
        solutionCount = solutions.Count;
        minLeapCount = solutions.MinLeapCount;
        illegalSolutionCount = solutions.IllegalSolutionCount();
        if(solutionCount > 0)
        {
            this.solutions = solutions;
        }

        thread = null;	
    }
	#endregion
}
