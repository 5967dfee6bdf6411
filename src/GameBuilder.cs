using UnityEngine;

/// <summary>
/// Builds the game from the game prefab (the board with its controllers, the undo control and the
/// game's own interface) and takes it down again. The game camera is the scene's GameMainCamera,
/// shown while a game is built. The UI camera stays in the scene, so MenuManager can switch game
/// touches on and off whether or not a game is built.
/// </summary>
public class GameBuilder : MonoBehaviour
{
	public GameObject gamePrefab;
	/// <summary>
	/// The camera of the game's interface, with a UICamera.
	/// </summary>
	public Camera uiCamera;
	
	private static GameBuilder instance;
	
	private GameObject game;
	private Camera gameMainCam;
	
	public static GameBuilder Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType(typeof(GameBuilder)) as GameBuilder;
			}
			return instance;
		}
	}
	
	public Camera GameCam {
		get { return gameMainCam; }
	}
	
	public Camera UICam {
		get { return uiCamera; }
	}
	
	/// <summary>
	/// Called by GameMainCamera as it wakes (it hides itself until a game is built).
	/// </summary>
	public void SetGameMainCam(Camera cam)
	{
		gameMainCam = cam;
		if (game != null) {
			cam.gameObject.SetActive(true);
		}
	}
	
	protected void Awake()
	{
		instance = this;
	}
	
	/// <summary>
	/// A game already built is taken down first.
	/// </summary>
	public void Build()
	{
		Destruct();
		game = Instantiate(gamePrefab) as GameObject;
		game.name = gamePrefab.name;
		if (gameMainCam != null) {
			gameMainCam.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Destroys the game at once, not at the end of the frame: the old board must let go of its
	/// cell objects and of Board.board before a new game is built in the same frame.
	/// </summary>
	public void Destruct()
	{
		if (game != null) {
			DestroyImmediate(game);
		}
		game = null;
		if (gameMainCam != null) {
			gameMainCam.gameObject.SetActive(false);
		}
	}
}
