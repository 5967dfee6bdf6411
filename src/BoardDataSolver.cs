/*
 * Searches depth-first for move sequences that activate every dispenser on a puzzle board.
 * SolveableBoard, SolveableCell and SolveableCellObject form a copyable model of a BoardData. Each
 * search step clones the board, activates one dispenser in one direction on the clone and records
 * the move, so a branch works on its own board. GetAllSolutionsForBoard recurses over these
 * clones, skips any board whose Hash text was already met in the same search, and collects solved
 * boards into LevelSolutions. SolveBoard must start every search, because it resets the static
 * progress fields that other threads read while the search runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class BoardDataSolver
{
    #region INNER TYPES
    /// <summary>
    /// Wraps one solved board. SolvedBoard hands out a fresh clone on every read, so callers can
    /// change it without touching the stored state. Each read pays for a full copy.
    /// </summary>
    public class LevelSolution
    {
        private SolveableBoard solvedBoard;

        public LevelSolution(SolveableBoard solvedBoard)
        {
            this.solvedBoard = solvedBoard;
        }

        public int NumMoves
        {
            get { return solvedBoard.NumMoves; }
        }

        public SolveableBoard SolvedBoard
        {
            get { return solvedBoard.Clone(); }
        }
    }

    public class LevelSolutions
    {
        private List<LevelSolution> solutions = new List<LevelSolution>();

        #region PUBLIC

        public int Count
        {
            get { return solutions.Count; }
        }

        /// <summary>
        /// Solutions from a child call are appended to this call's list, so the root list collects
        /// everything found in the search.
        /// </summary>
        public void AddSolution(LevelSolution solution)
        {
            solutions.Add(solution);
        }

        public void AddSolutions(LevelSolutions solutionList)
        {
            solutions.AddRange(solutionList.solutions);
        }

        public ReadOnlyCollection<LevelSolution> GetSolutions()
        {
            return solutions.AsReadOnly();
        }

        /// <summary>
        /// Sums NumLeaps over each solution's move history and keeps the smallest total. With no
        /// solutions it stays Int32.MaxValue. Example: histories with leaps 1+2 and 0+0+1 give
        /// totals 3 and 1, so the result is 1.
        /// </summary>
        public int MinLeapCount
        {
            get
            {
                int min = Int32.MaxValue;

                foreach(var solution in solutions)
                {
                    int leaps = 0;
                    var board = solution.SolvedBoard;
                    var moves = board.MoveHistory;
                    foreach(var move in moves)
                    {
                        leaps += move.NumLeaps;
                    }

                    if (leaps < min)
                    {
                        min = leaps;
                    }
                }

                return min;
            }
        }

        /// <summary>
        /// A solution counts as illegal if its final board still has a useable cell with free
        /// depth, or if the board holds directional blocks that no move used. The else-if counts a
        /// solution that fails both tests only once.
        /// </summary>
        public int IllegalSolutionCount()
        {
            int count = 0;
            foreach(var solution in solutions)
            {
                if (solution.SolvedBoard.HasEmptyCells())
                {
                    count++;
                }
                else if(solution.SolvedBoard.AreAllArrowsUnused())
                {
                    count++;
                }
            }
            return count;
        }
        #endregion
    }

    /// <summary>
    /// Immutable record of one dispenser activation: the board it was made for, the object's
    /// Identifier (kept across clones), the direction, and the leap and arrow figures measured when
    /// that direction was tested. PerformMove accepts it only on the very board instance it names.
    /// </summary>
    public class PossibleMove
    {
        private SolveableBoard board;
        private int objectIdentifier;
        private CellDirection direction;
        private int numLeaps;
        private bool usedAnArrow;

        public PossibleMove(
                SolveableBoard board, 
                int objectIdentifier, 
                CellDirection direction, 
                int numLeaps,
                bool usedAnArrow
            )
        {
            this.board = board;
            this.objectIdentifier = objectIdentifier;
            this.direction = direction;
            this.numLeaps = numLeaps;
            this.usedAnArrow = usedAnArrow;
        }

        public SolveableBoard Board
        {
            get { return board; }
        }

        public int ObjectIdentifier
        {
            get { return objectIdentifier; }
        }

        public CellDirection Direction
        {
            get { return direction; }
        }

        public int NumLeaps
        {
            get { return numLeaps; }
        }

        public bool UsedAnArrow
        {
            get { return usedAnArrow; }
        }
    }
    #endregion

    #region PUBLIC
    /// <summary>
    /// Volatile because the worker thread writes these while the main thread reads them for
    /// display. SolveBoard sets solutionsInProgress to 0, so -1 means no search has started yet.
    /// </summary>
    public static volatile int solutionsInProgress = -1; //Denotes that we are currently colecting potential solutions.
    public static volatile float percentComplete = 1.0f; //Denotes the percentage of our search that has been completed
    /// <summary>
    /// Points at the root call's LevelSolutions so callers can look at it during a search.
    /// Solutions found in deeper calls reach it only when those calls return.
    /// </summary>
    public static LevelSolutions runningSolutions;

    /// <summary>
    /// Stops at the first solution found. A null thread means the search cannot be cancelled.
    /// </summary>
    public static bool IsSolveable(BoardData board, ThreadOwner thread)
    {
        var solutions = SolveBoard(board, false, 1, thread);
        return solutions.Count >= 1;
    }

    public static bool IsSolveable(SolveableBoard board, ThreadOwner thread)
    {
        var solutions = SolveBoard(board, false, 1, thread);
        return solutions.Count >= 1;
    }

    /// <summary>
    /// Example: percentComplete 0.42 gives 42.
    /// </summary>
    public static int GetPercentComplete()
    {
        return Mathf.RoundToInt(percentComplete * 100.0f);
    }

    public static LevelSolutions Solutions
    {
        get
        {
            return runningSolutions;
        }
    }

    /// <summary>
    /// Depth-first search from board. setOfKnownBoards is shared by every call of one search, so a
    /// board reached by two move orders is expanded once, and a solved board reached twice is
    /// counted once; the count is of distinct final boards, not of move sequences.
    /// stopAfterFoundCount is the budget left for this call, and a call with no budget or a
    /// finishing thread returns what it already has.
    /// </summary>
    public static LevelSolutions GetAllSolutionsForBoard(
            SolveableBoard board, 
            int stopAfterFoundCount, 
            ThreadOwner thread, 
            HashSet<string> setOfKnownBoards,
            int depth
        )
    {
        LevelSolutions solutions = new LevelSolutions();
        
        // Only the first call after SolveBoard cleared the field claims it, and that is the
        // depth-0 call.
        if(runningSolutions == null)
        {
            runningSolutions = solutions;
        }

        if (stopAfterFoundCount <= 0)
        {
            return solutions;
        }

        if (thread != null && thread.IsThreadFinishing)
        {
            return solutions;
        }

        // This list is empty when the board is solved or known to be stuck, which ends the branch.
        List<SolveableBoard> nextPotentialStates = board.GetNextPotentialStates();

        // Progress is measured only over top-level branches.
        if (depth == 0)
        {
            percentComplete = 0;
        }

        foreach(var state in nextPotentialStates)
        {
            if (thread != null && thread.IsThreadFinishing)
            {
                return solutions;
            }

            if (depth == 0)
            {
                // Example: with 4 next states, percentComplete is 0.25 when the first branch
                // starts and 1.0 when the last branch starts, not when it finishes.
                percentComplete += 1.0f / nextPotentialStates.Count;
            }

            if (setOfKnownBoards.Contains(state.Hash))
            {
                // We have seen this board before (a different sequence of moves lands at the same state)
                // We will not spend time solving it and can move on.
                continue;
            }

            // The hash is recorded before recursing, so states deeper in this branch that repeat
            // it are skipped too.
            setOfKnownBoards.Add(state.Hash);

            if (state.Solved)
            {
                solutions.AddSolution(new LevelSolution(state));
                // The counter rises at once for the progress display, while the solution itself
                // reaches runningSolutions only as the recursion unwinds.
                solutionsInProgress++;
            }
            else
            {
                // Example: with a budget of 3 and one solution already found here, the child
                // starts with a budget of 2.
                var stateSolutions = GetAllSolutionsForBoard(state, stopAfterFoundCount - solutions.Count, thread, setOfKnownBoards, depth + 1);
                solutions.AddSolutions(stateSolutions);
            }
        }

        return solutions;
    }

    public static LevelSolutions SolveBoard(BoardData board, bool findIllegal, int stopAfterFoundCount, ThreadOwner thread)
    {
        return SolveBoard(new SolveableBoard(board), findIllegal, stopAfterFoundCount, thread);
    }

    /// <summary>
    /// Resets the shared progress fields and starts a fresh known-board set at depth 0.
    /// </summary>
    public static LevelSolutions SolveBoard(SolveableBoard board, bool findIllegal, int stopAfterFoundCount, ThreadOwner thread)
    {
        solutionsInProgress = 0;
        runningSolutions = null;
        return GetAllSolutionsForBoard(board, stopAfterFoundCount, thread, new HashSet<string>(), 0);
    }
    #endregion
}

/// <summary>
/// Grid of SolveableCell plus a flat list of every object on it, and the moves performed so far.
/// allObjects holds the same instances that the cells hold.
/// </summary>
public class SolveableBoard : IBoard
{
    /// <summary>
    /// The next identifier to hand out. GetNextObjectIdentifier advances it as each object,
    /// dispensed ones included, is built from BoardData.
    /// </summary>
    int objectCount;
    int rows;
    int cols;
    SolveableCell[,] cells;
    List<SolveableCellObject> allObjects;
    List<BoardDataSolver.PossibleMove> moveHistory;

    #region PUBLIC

    /// <summary>
    /// Builds the model from level data. Each dispenser also creates its dispensed objects in its
    /// own cell, so allObjects, gathered after each cell is built, contains both. With null data
    /// every field is left unset.
    /// </summary>
    public SolveableBoard(BoardData data)
    {
        if(data != null)
        {
            rows = data.Rows;
            cols = data.Cols;
            cells = new SolveableCell[rows, cols];
            allObjects = new List<SolveableCellObject>();
            moveHistory = new List<BoardDataSolver.PossibleMove>();

            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    cells[i, j] = new SolveableCell(this, data.GetCellData(i, j));
                    allObjects.AddRange(cells[i,j].GetObjects());
                }
            }

            // Identifiers run from 0 to objectCount-1, so after the build this count must equal
            // the number of objects gathered.
            if(objectCount != allObjects.Count)
            {
                Debug.LogError("Incorrect number of objects created!");
            }
        }
    }

    /// <summary>
    /// Deep copy: cells and objects are rebuilt for this board with the same identifiers. The move
    /// history copies references to the same PossibleMove records.
    /// </summary>
    public SolveableBoard(SolveableBoard other)
    {
        rows = other.rows;
        cols = other.cols;
        cells = new SolveableCell[rows, cols];
        allObjects = new List<SolveableCellObject>();
        moveHistory = new List<BoardDataSolver.PossibleMove>();

        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < cols; j++)
            {
                cells[i, j] = new SolveableCell(this, other.GetCell(i, j) as SolveableCell);
                allObjects.AddRange(cells[i, j].GetObjects());
            }
        }

        for (int i = 0; i < other.moveHistory.Count; i++)
        {
            moveHistory.Add(other.moveHistory[i]); 
        }

        if(allObjects.Count != other.allObjects.Count)
        {
            Debug.LogError("Cloning of solveable board failed.");
        }
    }
    
    public int Rows
    {
        get { return rows; }
    }

    public int Cols
    {
        get { return cols; }
    }

    /// <summary>
    /// Coordinates outside the grid yield a new cell with no data. A neighbour walk off the edge
    /// therefore sees a cell that is not Useable and has zero AvailableDepth, instead of failing.
    /// </summary>
    public ICell GetCell(int row, int col)
    {
        return (row >= 0 && row < Rows && col >= 0 && col < Cols) ? cells[row, col] : new SolveableCell(this, row, col);
    }

    public bool IsCellWithinBounds(ICell cell)
    {
        return cell.row >= 0 && cell.row < Rows && cell.col >= 0 && cell.col < Cols;
    }

    public BoardDataSolver.PossibleMove[] MoveHistory
    {
        get { return moveHistory.ToArray(); }
    }

    /// <summary>
    /// Hash is the full text rendering, computed again on each read. It ignores move history, so
    /// boards reached by different move orders compare equal.
    /// </summary>
    public string Hash
    {
        get { return StringRepresentation(); }
    }

    /// <summary>
    /// Example: a useable cell with Depth 2 holding one space-consuming object has AvailableDepth
    /// 1, so the board has an empty cell.
    /// </summary>
    public bool HasEmptyCells()
    {
        foreach(var cell in cells)
        {
            if(cell.Useable && cell.AvailableDepth > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True only when the board holds at least one directional block and no recorded move used an
    /// arrow. A board without blocks returns false.
    /// </summary>
    public bool AreAllArrowsUnused()
    {
        return HasArrows() && !UsedAnArrow();
    }
    #endregion

    #region PRIVATE
    private bool HasArrows()
    {
        foreach (var cell in cells)
        {
            if (cell.GetCellObjectOfType(CellObjectType.DirectionalBlock) != null)
            {
                return true;
            }
        }
        return false;
    }

    private bool UsedAnArrow()
    {
        foreach(var move in moveHistory)
        {
            if(move.UsedAnArrow)
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    #region PUBLIC
    public SolveableBoard Clone()
    {
        return new SolveableBoard(this);
    }

    public bool IsSolveable()
    {
        return BoardDataSolver.IsSolveable(this, null);
    }

    /// <summary>
    /// Prunes the search. A board is treated as stuck when no live dispenser could crush others
    /// through its dispensed objects, and at least one dispenser still needs activation yet can go
    /// in no direction. Each object test tries up to four directions through the move solver, so
    /// this check runs the solver many times per board.
    /// </summary>
    public bool IsKnownToBeStuck()
    {
        foreach(var obj in allObjects)
        {
            // If we can crush another object via a dispense, then this state is "live"
            if(obj.CanCrushOthersViaDispensed && !obj.IsKnownToBeStuck())
            {
                return false;
            }
        }

        // OK, there is no way to uncrush something via a dispense, are there any dispensers who cannot dispense?
        foreach(var obj in allObjects)
        {
            if(obj.IsKnownToBeStuck())
            {
                // We will never be able to activate OR lead to
                // a state that can uncrush what we've crushed =(
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Hands out identifiers in creation order. Building objects after a move has been recorded is
    /// logged as an error.
    /// </summary>
    public int GetNextObjectIdentifier()
    {
        if(moveHistory.Count > 0)
        {
            Debug.LogError("Creating new objects when we already have moves!");
        }
        return objectCount++;
    }

    /// <summary>
    /// Linear search over allObjects. Logs and returns null for an unknown identifier.
    /// </summary>
    public SolveableCellObject GetObjectById(int identifier)
    {
        foreach(var obj in allObjects)
        {
            if(obj.Identifier == identifier)
            {
                return obj;
            }
        }

        Debug.LogError("Could not find item with identifier: " + identifier);
        return null;
    }

    /// <summary>
    /// Checks in order that the move was made for this exact board instance (reference comparison),
    /// that the object exists, is a dispenser and is not yet activated, and that activation
    /// succeeds. Only then is the move appended to the history, so a failed move leaves no record.
    /// </summary>
    public bool PerformMove(BoardDataSolver.PossibleMove move)
    {
        if(move.Board != this)
        {
            Debug.LogError("Move should relate to this board");
            return false;
        }

        var obj = GetObjectById(move.ObjectIdentifier);

        if (obj == null)
        {
            Debug.LogError("Was unable to find an object with that identifier!");
            return false;
        }

        if(!obj.IsDispenser)
        {
            Debug.LogError("Performing a move on an object that is not a dispenser!");
            return false;
        }

        if(obj.Activated)
        {
            Debug.LogError("Performing a move on an object that has already been activated!");
            return false;
        }

        if(!obj.ActivateInDirection(move.Direction))
        {
            Debug.LogError("Dispenser was unable to activate in that direction!");
            return false;
        }

        // Otherwise, we managed to activate =)
        moveHistory.Add(move);
        return true;
    }

    /// <summary>
    /// For each direction the object accepts, clones this board and performs the move on the clone,
    /// leaving this board untouched. CanActivateInDirection runs right before the PossibleMove is
    /// built, so the NumLeaps and NumArrows read there hold the values from testing that same
    /// direction. Objects that do not require activation yield an empty list.
    /// </summary>
    public List<SolveableBoard> GetFutureBoardStatesAfterActivatingDispenser(SolveableCellObject obj)
    {
        List<SolveableBoard> futureBoardStates = new List<SolveableBoard>();

        if (obj.RequiresActivation)
        {
            foreach (var dir in BoardMove.AllDirections)
            {
                if (obj.CanActivateInDirection(dir))
                {
                    var newBoard = this.Clone();
                    // The move names newBoard rather than this board, so PerformMove on the clone
                    // accepts it. usedAnArrow is true when the test counted at least one arrow.
                    var move = new BoardDataSolver.PossibleMove(newBoard, obj.Identifier, dir, obj.NumLeaps, obj.NumArrows > 0);
                    if (newBoard.PerformMove(move))
                    {
                        futureBoardStates.Add(newBoard);
                    }
                    else
                    {
                        Debug.LogError("Object apparently could activate, but then activation failed.");
                    }
                }
            }
        }

        return futureBoardStates;
    }

    /// <summary>
    /// Returns every board that is one activation away, across all objects and directions. An empty
    /// list marks a finished or dead branch.
    /// </summary>
    public List<SolveableBoard> GetNextPotentialStates()
    {
        List<SolveableBoard> allPotentialStates = new List<SolveableBoard>();

        if (Solved || IsKnownToBeStuck())
        {
            return allPotentialStates;
        }
        
        foreach (var obj in allObjects)
        {
            allPotentialStates.AddRange(GetFutureBoardStatesAfterActivatingDispenser(obj));
        }

        return allPotentialStates;
    }

    public int NumMoves
    {
        get { return moveHistory.Count; }
    }

    /// <summary>
    /// Solved once every dispenser is activated or crushed. A board with no dispensers counts as
    /// solved at once.
    /// </summary>
    public bool Solved
    {
        get
        {
            foreach(var obj in this.allObjects)
            {
                if (obj.RequiresActivation)
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Renders one character per cell, with rows separated by newlines. A cell starts as '#' if not
    /// useable or '-' if useable, then each object in it may overwrite the mark, with later objects
    /// winning. A dispenser still to activate shows C, H or its height, and an activated or crushed
    /// one shows x.
    /// </summary>
    string StringRepresentation()
    {
        string representation = string.Empty;
        for (int i = 0; i < Rows; i++)
        {
            for (int j = 0; j < Cols; j++)
            {
                var cell = GetCell(i, j) as SolveableCell;
                // The cast works because GetCellObjects calls ToArray on a
                // List<SolveableCellObject>, whose runtime array type is SolveableCellObject[].
                var objs = cell.GetCellObjects() as SolveableCellObject[];
                string objectRep = cell.Useable ? "-" : "#";

                foreach (var obj in objs)
                {
                    if (obj.IsDispenser)
                    {
                        if (obj.RequiresActivation)
                        {
                            if (obj.type == CellObjectType.FireWallDispenser)
                            {
                                objectRep = "C";
                            }
                            else if (obj.type == CellObjectType.TractorWallDispenser)
                            {
                                objectRep = "H";
                            }
                            else
                            {
                                objectRep = obj.Data.Height.ToString();
                            }
                        }
                        else
                        {
                            objectRep = "x";
                        }
                    }
                    else if(obj.type == CellObjectType.LeapDispensed && (objectRep == "-" || objectRep == "s"))
                    {
                        // The arrow points back toward cameFromDispenser. Example: this cell at
                        // row 2, col 3 and cameFromDispenser at row 2, col 1 give colDif -2 and
                        // rowDif 0, so Left and '<'.
                        var dispenser = GetCell(obj.cameFromDispenser.row, obj.cameFromDispenser.col) as SolveableCell;
                        switch (cell.DirectionToOther(dispenser))
                        {
                            case CellDirection.Up:
                                objectRep = "^";
                                break;
                            case CellDirection.Down:
                                objectRep = "v";
                                break;
                            case CellDirection.Left:
                                objectRep = "<";
                                break;
                            case CellDirection.Right:
                                objectRep = ">";
                                break;
                            default:
                                objectRep = "d";
                                break;
                        }
                    }
                    else if (obj.type == CellObjectType.SoilDispensed && objectRep == "-")
                    {
                        objectRep = "s";
                    }
                    else if(obj.type == CellObjectType.FireWallDispensed)
                    {
                        objectRep = "c";
                    }
                    else if(obj.type == CellObjectType.TractorWallDispensed)
                    {
                        objectRep = "h";
                    }
                }

                representation += objectRep;
            }
            representation += "\n";
        }
        return representation;
    }
    public override string ToString()
    {
        return StringRepresentation();
    }

    #endregion
}

/// <summary>
/// One grid cell of the model: its level data (null for out-of-bounds placeholders) and the objects
/// now in it. Objects move between cells as dispensers activate.
/// </summary>
public class SolveableCell : ICell
{
    SolveableBoard board;
    List<SolveableCellObject> objects;
    CellData data;
    int _row;
    int _col;

    #region PUBLIC

    /// <summary>
    /// Used for coordinates outside the board. With data null it reports not Useable and zero
    /// AvailableDepth.
    /// </summary>
    public SolveableCell(SolveableBoard board, int row, int col)
    {
        this.board = board;
        _row = row;
        _col = col;
        objects = new List<SolveableCellObject>();
    }

    /// <summary>
    /// Objects are created only for useable cells. Each SolveableCellObject constructor draws an
    /// identifier from the board, and a dispenser adds its dispensed objects to this cell through
    /// CreateCellObject.
    /// </summary>
    public SolveableCell(SolveableBoard board, CellData data)
    {
        this.board = board;
        this.data = data;
        this._row = data.Row;
        this._col = data.Col;
        objects = new List<SolveableCellObject>();

        if (data.Useable)
        {
            for (int i = 0; i < data.CellObjects.Count; i++)
            {
                objects.Add(new SolveableCellObject(board, this, data.CellObjects[i]));
            }
        }
    }

    /// <summary>
    /// Copies every object in the source cell, dispensed ones included, into this cell for the new
    /// board. The CellData reference is shared with the source cell.
    /// </summary>
    public SolveableCell(SolveableBoard board, SolveableCell other)
    {
        this.board = board;
        this.data = other.data;
        this._row = other.row;
        this._col = other.col;
        objects = new List<SolveableCellObject>(other.objects.Count);

        for (int i = 0; i < other.objects.Count; i++)
        {
            objects.Add(new SolveableCellObject(board, this, other.objects[i]));
        }
    }

    /// <summary>
    /// Returns the object just appended, which is the last element of the list.
    /// </summary>
    public SolveableCellObject CreateCellObject(CellObjectData data)
    {
        objects.Add(new SolveableCellObject(board, this, data));
        return objects[objects.Count-1];
    }

    public void AddCellObject(SolveableCellObject obj)
    {
        if(objects.Contains(obj))
        {
            Debug.LogError("Solveable Cell being told to add a cell object it already contains");
        }

        objects.Add(obj);
    }

    public void RemoveCellObject(SolveableCellObject obj)
    {
        if (!objects.Contains(obj))
        {
            Debug.LogError("Solveable Cell being told to remove a cell object it does not contain");
        }

        objects.Remove(obj);
    }

    public ICellObject GetCellObjectOfType(CellObjectType type)
    {
        foreach (var obj in objects)
        {
            if (obj.type == type)
            {
                return obj;
            }
        }
        return null;
    }

    public int row
    {
        get { return _row; }
    }

    public int col
    {
        get { return _col; }
    }

    /// <summary>
    /// Cell depth minus the objects for which Solver.CellObjectConsumesSpace returns true.
    /// Placeholder cells report 0. Example: Depth 3 with two counted objects gives 1.
    /// </summary>
    public int AvailableDepth
    {
        get
        {
            int filledDepth = 0;
            foreach (var obj in objects)
            {
                if (Solver.CellObjectConsumesSpace(obj))
                {
                    filledDepth++;
                }
            }
            return data != null ? data.Depth - filledDepth : 0;
        }
    }

    public bool Useable
    {
        get
        {
            return data != null ? data.Useable : false;
        }
    }

    /// <summary>
    /// Returns the live list, not a copy. The board constructors rely on this to put the same
    /// instances into allObjects.
    /// </summary>
    public List<SolveableCellObject> GetObjects()
    {
        return objects;
    }

    #endregion

    #region ICELL
    /// <summary>
    /// Up is row + 1 and down is row - 1 on this grid. This matches DirectionToOther, which calls a
    /// positive row difference Up.
    /// </summary>
    public ICell up
    {
        get { return board.GetCell(row + 1, col); }
    }

    public ICell down
    {
        get { return board.GetCell(row - 1, col); }
    }

    public ICell left
    {
        get { return board.GetCell(row, col - 1); }
    }

    public ICell right
    {
        get { return board.GetCell(row, col + 1); }
    }

    public ICell GetNeighbourInDirection(CellDirection dir)
    {
        switch (dir)
        {
            case CellDirection.Up:
                return up;
            case CellDirection.Down:
                return down;
            case CellDirection.Left:
                return left;
            case CellDirection.Right:
                return right;
            case CellDirection.Invalid:
            default:
                Debug.LogError("You cannot get a cell in an invalid direction");
                return null;
        }
    }

    /// <summary>
    /// Picks the axis with the larger distance. Equal distances, including the same cell, fall to
    /// the row branch. Example: rowDif 1 and colDif -1 give Up.
    /// </summary>
    public CellDirection DirectionToOther(ICell other)
    {
        int colDif = other.col - col;
        int rowDif = other.row - row;
        if (Mathf.Abs(colDif) > Mathf.Abs(rowDif))
        {
            // Row
            return colDif < 0 ? CellDirection.Left : CellDirection.Right;
        }
        else
        {
            // Col
            return rowDif < 0 ? CellDirection.Down : CellDirection.Up;
        }
    }

    /// <summary>
    /// Returns a copy, so callers can loop over it while objects are crushed or moved.
    /// </summary>
    public ICellObject[] GetCellObjects()
    {
        return objects.ToArray();
    }
    #endregion
}

/// <summary>
/// A piece on a cell. A dispenser refers to the objects it sends out by identifier, not by
/// reference, so the link survives cloning, where every object is rebuilt for the new board.
/// </summary>
public class SolveableCellObject : ICellObject
{
    /// <summary>
    /// Leap and arrow counts from the last CanActivateInDirection call on a leap or fire wall
    /// dispenser. They describe only the direction tested most recently.
    /// </summary>
    int numLeaps = 0;
    int numArrows = 0;
    #region INFO
    SolveableBoard board;
    SolveableCell cell;
    CellObjectData data;
    CellObjectRules rules;
    /// <summary>
    /// The coordinates a dispensed object is shown as coming from. At first these are the
    /// dispenser's cell, then the last directional block passed in the move that placed it.
    /// </summary>
    public Coords cameFromDispenser;
    /// <summary>
    /// Identifiers of this dispenser's dispensed objects, one per unit of Height.
    /// </summary>
    int[] dispensedIdentifiers;
    int identifier;
    #endregion
    #region STATUS
    bool crushed = false;
    bool activated = false;
    #endregion
    #region TRACKING
    /// <summary>
    /// Per-direction flags. Once a flag is cleared, CanActivateInDirection refuses that direction
    /// without asking the move solver.
    /// </summary>
    bool canActivateUp = true;
    bool canActivateDown = true;
    bool canActivateLeft = true;
    bool canActivateRight = true;
    #endregion

    #region PUBLIC

    /// <summary>
    /// For a dispenser, creates Height dispensed objects of the rule's DispensedType in the same
    /// cell, each taking the next identifier. Example: a dispenser with id 4 and height 2 owns ids
    /// 5 and 6 when nothing else is created in between.
    /// </summary>
    public SolveableCellObject(SolveableBoard board, SolveableCell cell, CellObjectData data)
    {
        this.board = board;
        this.cell = cell;
        this.identifier = board.GetNextObjectIdentifier();
        this.data = data;
        this.rules = CellObjectRules.GetRulesForCellObjectType(data.Type);
        this.dispensedIdentifiers = new int[data.Height];

        if (IsDispenser)
        {
            for (int i = 0; i < data.Height; i++)
            {
                var dispensedData = new CellObjectData(rules.DispensedType);
                var obj = this.cell.CreateCellObject(dispensedData);
                dispensedIdentifiers[i] = obj.Identifier;
                obj.cameFromDispenser = new Coords(this.cell.row, this.cell.col);
            }
        }
    }

    /// <summary>
    /// Copies state and identifiers only. Dispensed objects are not created here, because each cell
    /// copy rebuilds the objects it holds, dispensed ones included.
    /// </summary>
    public SolveableCellObject(SolveableBoard board, SolveableCell cell, SolveableCellObject other)
    {
        this.board = board;
        this.cell = cell;
        this.identifier = other.identifier;
        this.data = other.data;
        this.rules = other.rules;
        this.cameFromDispenser = other.cameFromDispenser;
        this.crushed = other.crushed;
        this.activated = other.activated;
        this.dispensedIdentifiers = new int[other.dispensedIdentifiers.Length];
        this.canActivateUp = other.canActivateUp;
        this.canActivateDown = other.canActivateDown;
        this.canActivateLeft = other.canActivateLeft;
        this.canActivateRight = other.canActivateRight;
        other.dispensedIdentifiers.CopyTo(this.dispensedIdentifiers, 0);


        if(dispensedIdentifiers.Length != other.dispensedIdentifiers.Length)
        {
            Debug.LogError("My dispensed are missing!");
        }
    }

    public int NumLeaps
    {
        get { return numLeaps; }
    }

    public int NumArrows
    {
        get { return numArrows; }
    }

    public SolveableCell Cell
    {
        get { return cell; }
    }

    public int Identifier
    {
        get { return identifier; }
    }

    public int Height
    {
        get { return data.Height; }
        set { data.Height = value; }
    }

    public CellObjectType type
    {
        get { return data.Type; }
    }

    public bool CanCrushOthers
    {
        get
        {
            return rules.CanCrushOthers;
        }
    }

    public bool Crushable
    {
        get
        {
            return rules.Crushable;
        }
    }

    public bool OccupiesCell
    {
        get
        {
            return rules.OccupiesCell;
        }
    }

    public bool PushesInDirection
    {
        get
        {
            return rules.PushesInDirection;
        }
    }

    public bool CanBeLeapt
    {
        get
        {
            return rules.CanBeLeapt;
        }
    }

    public bool IsDispenser
    {
        get
        {
            return rules.IsDispenser;
        }
    }

    /// <summary>
    /// True for a dispenser whose dispensed type may crush others. The board's IsKnownToBeStuck
    /// uses it.
    /// </summary>
    public bool CanCrushOthersViaDispensed
    {
        get
        {
            return IsDispenser && (rules.GetRulesForDispensedType().CanCrushOthers);
        }
    }

    public CellObjectData Data
    {
        get { return data; }
    }

    public bool Crushed
    {
        get { return crushed; }
    }

    public CellDirection PushDirection
    {
        get { return data.PushDirection; }
    }

    /// <summary>
    /// Only a dispenser that is neither activated nor crushed still needs a move. Solved waits for
    /// this to be false on every object.
    /// </summary>
    public bool RequiresActivation
    {
        get
        {
            return IsDispenser && !Crushed && !activated;
        }
    }

    public bool Activated
    {
        get { return activated; }
    }

    public int NumDispensed
    {
        get { return dispensedIdentifiers.Length; }
    }

    public int[] DispensedIdentifiers
    {
        get { return dispensedIdentifiers; }
    }
    
    /// <summary>
    /// True when the object needs activation yet every direction is refused. Each check may run the
    /// move solver.
    /// </summary>
    public bool IsKnownToBeStuck()
    {
        return RequiresActivation
            && !CanActivateInDirection(CellDirection.Down)
            && !CanActivateInDirection(CellDirection.Up)
            && !CanActivateInDirection(CellDirection.Left)
            && !CanActivateInDirection(CellDirection.Right);
    }

    /// <summary>
    /// Refuses directions already marked impossible. Otherwise it looks up the current dispensed
    /// objects on this board by identifier and asks the type's move solver whether the move would
    /// succeed, without changing the board. As a side effect it stores the solver's leap and arrow
    /// counts for leap and fire wall dispensers.
    /// </summary>
    public bool CanActivateInDirection(CellDirection direction)
    {
        switch(direction)
        {
            case CellDirection.Up:
                if (!canActivateUp) { return false; }
                break;
            case CellDirection.Down:
                if (!canActivateDown) { return false; }
                break;
            case CellDirection.Left:
                if (!canActivateLeft) { return false; }
                break;
            case CellDirection.Right:
                if (!canActivateRight) { return false; }
                break;
        }
        var moveSolver = Solver.GetMoveSolver(type);
        var dispensed = new SolveableCellObject[dispensedIdentifiers.Length];
        for(int i=0; i<dispensedIdentifiers.Length; i++)
        {
            dispensed[i] = board.GetObjectById(dispensedIdentifiers[i]);
        }
        var potentialMove = moveSolver.CreateMoveInDirection(direction, board, cell, dispensed);

        if(type == CellObjectType.LeapDispenser)
        {
            numLeaps = (moveSolver as LeapingMoveSolver).NumLeaps;
            numArrows = (moveSolver as LeapingMoveSolver).NumArrows;
        }
        else if (type == CellObjectType.FireWallDispenser)
        {
            numLeaps = (moveSolver as FireWallSolver).NumLeaps;
            numArrows = (moveSolver as FireWallSolver).NumArrows;
        }

        return potentialMove.willBeSuccessful;
    }

    /// <summary>
    /// Activates this dispenser and moves forth in a direction.
    /// </summary>
    /// <param name="direction"></param>
    /// <returns></returns>
    public bool ActivateInDirection(CellDirection direction)
    {
        // A second activation clears that direction's flag, so later tests refuse it at once.
        if (activated)
        {
            Debug.LogError("Already activated!!");
            MarkCannotActivateInDirection(direction);
            return false;
        }

        // Asks the move solver again, as CanActivateInDirection did, then applies the result.
        // Crushable objects in crushedCells are crushed, each dispensed object i moves to
        // targets[i], and only then is the dispenser marked activated. A failed move returns false
        // before anything changes.
        var moveSolver = Solver.GetMoveSolver(type);
        var dispensed = new SolveableCellObject[dispensedIdentifiers.Length];

        for(int i=0; i<dispensedIdentifiers.Length; i++)
        {
            dispensed[i] = board.GetObjectById(dispensedIdentifiers[i]);
        }

        var boardMove = moveSolver.CreateMoveInDirection(direction, board, cell, dispensed);

        if (!boardMove.willBeSuccessful)
        {
            return false;
        }

        if(boardMove.targets.Count != dispensed.Length)
        {
            Debug.LogError("We have an invalid number of move targets. "
             + "Recived [" + boardMove.targets.Count + "] expected [" + dispensed.Length + "]");
        }


        // Crushing comes before the moves, so only objects already in those cells are crushed, not
        // dispensed objects arriving there.
        for (int i = 0; i < boardMove.crushedCells.Count; i++)
        {
            var crushedCell = board.GetCell(boardMove.crushedCells[i].row, boardMove.crushedCells[i].col);
            var objs = crushedCell.GetCellObjects();
            foreach (var obj in objs)
            {
                if (obj.Crushable)
                {
                    obj.Crush();
                }
            }
        }

        // targets is matched to dispensed by index, so the move solver must list targets in
        // dispensed order.
        for (int i = 0; i < boardMove.targets.Count; i++)
        {
            // These get moved
            if(!(boardMove.targets[i] is SolveableCell))
            {
                Debug.LogError("BoardMove contains the wrong type of cell!");
            }
            var targetCell = boardMove.targets[i] as SolveableCell;
            dispensed[i].SetCell(targetCell);
            int visitOrder = boardMove.targetCellsVisitOrder[i];

            // OK, so we have the cell that we are targeting to travel to.
            // Let's work out what the last directional block we hit was, and
            // set that as the came from point.
            Coords fromPoint = dispensed[i].cameFromDispenser;

            // The break relies on directionalBlocksVisitOrder being ascending. Example: a target
            // visited at step 5, with blocks at steps 2, 4 and 6, takes allCellsVisited[4] as its
            // source. With no block before its step, it keeps its previous cameFromDispenser.
            foreach (var j in boardMove.directionalBlocksVisitOrder)
            {
                if (j < visitOrder)
                {
                    var from = boardMove.allCellsVisited[j];
                    fromPoint = new Coords(from.row, from.col);
                }
                else
                {
                    break;
                }
            }

            dispensed[i].cameFromDispenser = fromPoint;
        }

        activated = true;
        return true;
    }

    /// <summary>
    /// Removes the object from the old cell before adding it to the new one, so it stays in exactly
    /// one cell's list.
    /// </summary>
    public void SetCell(SolveableCell cell)
    {
        this.cell.RemoveCellObject(this);
        this.cell = cell;
        this.cell.AddCellObject(this);
    }

    /// <summary>
    /// A crushed object stays in its cell and only the flag changes. A crushed dispenser no longer
    /// requires activation.
    /// </summary>
    public void Crush()
    {
        if(!Crushable)
        {
            Debug.LogError("Just crushed uncrushable type");
        }

        crushed = true;
    }
    #endregion

    #region PRIVATE
    void MarkCannotActivateInDirection(CellDirection direction)
    {
        switch(direction)
        {
            case CellDirection.Up:
                canActivateUp = false;
                break;

            case CellDirection.Down:
                canActivateDown = false;
                break;

            case CellDirection.Left:
                canActivateLeft = false;
                break;

            case CellDirection.Right:
                canActivateRight = false;
                break;
        }
    }
    #endregion
}
