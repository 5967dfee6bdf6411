// Stand-in for NGUI's UIWidget (the base of every drawn UI element): colour, pivot, size and change marking; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] Color mColor = Color.white;
	[SerializeField] Pivot mPivot = Pivot.Center;
	bool mChanged = true;

	public Color color { get { return mColor; } set { if (mColor != value) { mColor = value; mChanged = true; } } }
	public float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; color = c; } }
	public Pivot pivot { get { return mPivot; } set { if (mPivot != value) { mPivot = value; mChanged = true; } } }
	public GameObject cachedGameObject { get { return gameObject; } }

	/// <summary>Size in units of the transform's scale: 1 x 1 for a plain widget.</summary>
	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	/// <summary>Where the pivot sits on the widget: (0, 0) top left to (1, 1) bottom right.</summary>
	public Vector2 pivotOffset
	{
		get
		{
			int p = (int)mPivot;
			return new Vector2((p % 3) * 0.5f, (p / 3) * 0.5f);
		}
	}

	/// <summary>True from a change until the widget is next drawn (its LateUpdate).</summary>
	public bool Changed { get { return mChanged; } }
	public void MarkAsChanged() { mChanged = true; }

	/// <summary>Puts the widget on whole pixels.</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
		mChanged = true;
	}

	protected void LateUpdate() { mChanged = false; }
}
