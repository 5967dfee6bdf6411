using UnityEngine;
using System.Collections;

/// <summary>
/// The game screen's "slide to restart" control: the player drags the thumb along the slider, and
/// when it reaches the end the board is put back to the level's start (Board.PerformRestart). A
/// thumb let go early slides back. NGUI sends OnPress and OnDrag to the slider's collider.
/// </summary>
public class RestartController : MonoBehaviour
{
	public Transform thumb;
	/// <summary>
	/// How far right (in the slider's local units) the thumb must go to restart.
	/// </summary>
	public float slideDistance = 150;
	public float slideBackTime = 0.25f;
	public UILabel label;
	public PlaySound soundToPlayOnRestart;
	
	private static RestartController instance;
	
	private float slid;
	
	public static RestartController Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType(typeof(RestartController)) as RestartController;
			}
			return instance;
		}
	}
	
	/// <summary>
	/// True from the moment the slider restarts the board until its thumb is back at the start.
	/// </summary>
	public bool IsSliderActivating { get; private set; }
	
	protected void Awake()
	{
		instance = this;
		label.text = Strings.SlideToRestart;
	}
	
	protected void OnPress(bool isPressed)
	{
		if (IsSliderActivating) {
			return;
		}
		StopAllCoroutines();
		if (!isPressed) {
			StartCoroutine(SlideBack());
		}
	}
	
	protected void OnDrag(Vector2 delta)
	{
		if (IsSliderActivating || !MenuManager.GameInputEnabled) {
			return;
		}
		StopAllCoroutines();
		SetThumb(Mathf.Clamp(slid + delta.x, 0, slideDistance));
		if (slid >= slideDistance) {
			StartCoroutine(Restart());
		}
	}
	
	private IEnumerator Restart()
	{
		IsSliderActivating = true;
		Board.board.PerformRestart();
		soundToPlayOnRestart.Play();
		
		// As after an undo, the hint may show again now that its move is undone.
		GameObject hintObject = GameObject.FindGameObjectWithTag("HandyHint");
		if (hintObject != null) {
			HandyHint hint = hintObject.GetComponentInChildren<HandyHint>();
			if (hint != null) {
				hint.CheckToRetriggerHandHint();
			}
		}
		
		yield return StartCoroutine(SlideBack());
		IsSliderActivating = false;
	}
	
	private IEnumerator SlideBack()
	{
		float from = slid;
		float t = 0;
		while (t < slideBackTime) {
			t += Time.deltaTime;
			SetThumb(Mathf.Lerp(from, 0, t / slideBackTime));
			yield return null;
		}
		SetThumb(0);
	}
	
	private void SetThumb(float x)
	{
		slid = x;
		GeometryUtils.SetLocalX(thumb, x);
	}
}
