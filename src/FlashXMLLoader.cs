/*
 * Parses level XML into a SavedBoardData instance, synchronously inside the constructor. Board
 * size and the undo and restart limits come from the first child of the root. Hint entries become
 * tutorial actions, and each cell element becomes cell data with a depth, a usability flag and at
 * most one cell object. The XML counts rows from the top, so every row index is flipped to count
 * from the bottom, as Board does. BoardData returns null until Run has finished.
 */
using UnityEngine;
using System.Collections.Generic;

// Given a string of flash level XML, this class builds up a internal representation
// of a saved board data object.
public class FlashXMLLoader {

    /// <summary>
    /// Created in Run with ScriptableObject.CreateInstance; its data field receives the parsed
    /// level.
    /// </summary>
    private SavedBoardData board;
    public BoardData BoardData {
        get {
            if (!HasFinishedLoading) return null;
            return board.data;
        }
    }

    private string xmlData;
    /// <summary>
    /// Set true in the constructor before Run and cleared as the last step of Run.
    /// </summary>
    private volatile bool loading = false;
    public bool HasFinishedLoading {get {return !loading;}}

    public FlashXMLLoader(string xmlData) {
        loading = true;
        this.xmlData = xmlData;
        Run();
    }

    /// <summary>
    /// Internal classification. The switch in Run maps the XML's numeric state and type attributes
    /// to these values.
    /// </summary>
    private enum CellState {
        EMPTY = 0,
        TREE = 1,
        LEAP_TREE = 2,
        TRACTOR = 3,
        STUMP = 4,
        DEBRIS = 5,
        SACRED_TREE = 6,
        SACRED_GROUND = 7,
        DEEP_HOLE = 8,
    }

    private List<XMLNode> GetHintNodes(XMLNode levelNode) {
        // Collects every direct child tagged "hints". A level may have several, and their hint
        // entries are merged in document order.
        List<XMLNode> hintNodes = new List<XMLNode>();
        foreach (XMLNode child in levelNode.children) {
            if (child.tagName.Equals("hints")) {
                hintNodes.Add(child);
            }
        }
        return hintNodes;
    }

    private void Run() {
        XMLNode rootNode = XMLReader.Read(xmlData);
        // Only the first child of the root is read as the board element.
        XMLNode board_xml = rootNode.children[0];
        int rows_high = int.Parse(board_xml.attributes["cellsHigh"]);
        int cols_wide = int.Parse(board_xml.attributes["cellsWide"]);
        // A missing limit defaults to BoardData.INFINITE, and a negative one is also treated as
        // infinite: undoLimit="-1" gives INFINITE, while undoLimit="3" gives 3.
        int undo_limit = BoardData.INFINITE;
        int restart_limit = BoardData.INFINITE;
        if (board_xml.attributes.ContainsKey("undoLimit")) {
            undo_limit = int.Parse(board_xml.attributes["undoLimit"]);
            if (undo_limit < 0) {
                undo_limit = BoardData.INFINITE;
            }
        }        
        if (board_xml.attributes.ContainsKey("restartLimit")) {
            restart_limit = int.Parse(board_xml.attributes["restartLimit"]);
            if (restart_limit < 0) {
                restart_limit = BoardData.INFINITE;
            }
        }        

        List<XMLNode> hintNodes = GetHintNodes(board_xml);
        // Stays null when there is no hints element, so Init receives null rather than an empty
        // list.
        List<BoardData.TutorialAction> tutorialActions = null;
        if (hintNodes.Count > 0) {
            tutorialActions = new List<BoardData.TutorialAction>();
            foreach (XMLNode hints_node in hintNodes) {
                for (int i = 0; i < hints_node.numChildren; i++) { 
                    XMLNode hintNode = hints_node.children[i];
                    if (hintNode.tagName.Equals("hint")) {
                        // Row flip: with cellsHigh 8, XML row 0 becomes 8 - 0 - 1 = 7 and XML row
                        // 7 becomes 0. Columns are not changed.
                        int fromRow = rows_high - int.Parse(hintNode.attributes["fromRow"]) - 1;
                        int fromCol = int.Parse(hintNode.attributes["fromCol"]);
                        int toRow = rows_high - int.Parse(hintNode.attributes["toRow"]) - 1;
                        int toCol = int.Parse(hintNode.attributes["toCol"]);
                        BoardData.TutorialAction tutorialAction = new BoardData.TutorialAction();
                        tutorialAction.fromRow = fromRow;
                        tutorialAction.fromCol = fromCol;
                        tutorialAction.toRow = toRow;
                        tutorialAction.toCol = toCol;
                        tutorialActions.Add(tutorialAction);
                    }
                }
            }
        }

        board = ScriptableObject.CreateInstance<SavedBoardData>();
        // Init receives the size, limits and hints before the loop below asks board.data for cell
        // data by row and column.
        board.data.Init(rows_high, cols_wide, undo_limit, restart_limit, tutorialActions);
        
        for (int i = 0; i < board_xml.numChildren; i++) { 
            XMLNode cell_node = board_xml.children[i];
            if (cell_node.tagName.Equals("cell")) {
                // The first child of each cell element must carry the state and treeHeight
                // attributes. int.Parse throws if they are missing or not numeric.
                XMLNode state_node = cell_node.children[0];
                int row = rows_high - int.Parse(cell_node.attributes["row"]) - 1;
                int col = int.Parse(cell_node.attributes["col"]);
                int type = int.Parse(cell_node.attributes["type"]);

                // Falls back to 0 when the attribute is absent. Below, 0 becomes 1, and a depth
                // above 2 logs an error but keeps its value.
                int depth = XMLUtil.ReadInt(cell_node, "depth", 0);

                int state = int.Parse(state_node.attributes["state"]);
                int tree_height = int.Parse(state_node.attributes["treeHeight"]);

                if (depth == 0) {
                    depth = 1;
                } else if (depth > 2) {
                    Debug.LogError("Cell depth greater than 2 is not currently supported");
                }
                
                // Checked after parsing, so an off-board cell's attributes must still parse. XML
                // row 9 on a board 8 high gives -2, and the cell is skipped.
                if (row < 0 || col < 0 || row >= rows_high || col >= cols_wide) {
                    // cell is off board
                    continue;
                }
                
                CellState cellState = CellState.EMPTY;
                // State 0 is empty, 1 is resolved by type, 4 is a sacred tree and 5 is sacred
                // ground. States 2 and 3, and unknown states, are only logged and stay EMPTY, so
                // those cells still become usable with the parsed depth. For unsupported or
                // invalid types, continue applies to the enclosing for loop, so the cell is
                // skipped and its data left untouched.
                switch (state) {
                    case 0: cellState = CellState.EMPTY; break;
                    case 1:
                        switch (type) {
                            case 10: cellState = CellState.TREE; break;
                            case 60: cellState = CellState.LEAP_TREE; break;
                            case 70: cellState = CellState.TRACTOR; break;
                            case 30: cellState = CellState.DEEP_HOLE; break;
                            case 20:
                            case 40:
                            case 50:
                            case 80:
                            case 100:
                            case 110:
                                Debug.LogError("Tree type is not supported: [" + type + "]");
                                continue;
                            default:
                                Debug.LogError("Invalid type of tree: [" + type + "] in level xml");
                                continue;
                        }
                    break;
                    case 4: cellState = CellState.SACRED_TREE; break;
                    case 5: cellState = CellState.SACRED_GROUND; break;
                    case 2: case 3:                        
                        Debug.Log("It is invalid to load stumps or debris from xml.");
                        break;
                    default:
                        Debug.LogError("Error loading board xml: Unknown state [" + state + "]");
                        break;
                }
                
                CellData cellData = board.data.GetCellData(row, col);
                // A sacred tree makes the cell unusable and adds nothing. Every other state makes
                // it usable. Only EMPTY applies the parsed depth, DEEP_HOLE always forces depth 2,
                // and object-bearing states keep whatever depth the cell data already has.
                if (cellState == CellState.SACRED_TREE) {
                    cellData.Useable = false;
                } else {
                    cellData.Useable = true;
                    if (cellState == CellState.EMPTY) {
                        cellData.Depth = depth;
                    } else if (cellState == CellState.DEEP_HOLE) {
                        cellData.Depth = 2;
                    } else if (cellState == CellState.LEAP_TREE) {
                        CellObjectData cellObjData = new CellObjectData(CellObjectType.LeapDispenser);
                        // A leap tree keeps the XML treeHeight as its object's Height.
                        cellObjData.Height = tree_height;
                        board.data.GetCellData(row, col).AddCellObjectData(cellObjData);
                    } else if (cellState == CellState.SACRED_GROUND) {
                        CellObjectData cellObjData = new CellObjectData(CellObjectType.StandUponOnly);
                        board.data.GetCellData(row, col).AddCellObjectData(cellObjData);
                    } else if (cellState == CellState.TREE) {
                        // For a plain tree, treeHeight selects the object. Values 1 to 4 give a
                        // directional block pushing up, right, down or left. Value 5 gives a fire
                        // wall dispenser and 6 a tractor wall dispenser, both with Height 1. Any
                        // other value adds nothing and leaves an empty usable cell.
                        if (tree_height >= 1 && tree_height <= 4) {
                            Debug.Log("Creating directional object!");
                            CellObjectData cellObjData = new CellObjectData(CellObjectType.DirectionalBlock);
                            switch (tree_height) {
                                case 1: cellObjData.PushDirection = CellDirection.Up; break;
                                case 2: cellObjData.PushDirection = CellDirection.Right; break;
                                case 3: cellObjData.PushDirection = CellDirection.Down; break;
                                case 4: cellObjData.PushDirection = CellDirection.Left; break;
                                default:
                                Debug.LogError("Invalid direction for a directional cell object: " + tree_height);
                                break;
                            }
                            board.data.GetCellData(row, col).AddCellObjectData(cellObjData);
                        } else if (tree_height == 5) {
                            CellObjectData cellObjData = new CellObjectData(CellObjectType.FireWallDispenser);
                            cellObjData.Height = 1;
                            board.data.GetCellData(row, col).AddCellObjectData(cellObjData);
                        } else if (tree_height == 6) {
                            CellObjectData cellObjData = new CellObjectData(CellObjectType.TractorWallDispenser);
                            cellObjData.Height = 1;
                            board.data.GetCellData(row, col).AddCellObjectData(cellObjData);
                        }                        
                    } else if (cellState == CellState.TRACTOR) {
                        CellObjectData cellObjData = new CellObjectData(CellObjectType.DistructionDispenser);
                        board.data.GetCellData(row, col).AddCellObjectData(cellObjData);
                    } else if (cellState == CellState.STUMP || cellState == CellState.DEBRIS) {
                        Debug.LogError("Stumps and Debris should not be present in saved level data.");
                    }                
                }
            }
        } 
        // Reached only after every child of the board element has been processed.
        loading = false;
    }
}
