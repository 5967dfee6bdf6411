// Stand-in for NGUI's UILabel (a text widget drawn with a UIFont): it keeps the text and measures it by a fixed character width, as no glyph data exists.
using UnityEngine;

public class UILabel : UIWidget
{
	/// <summary>Advance of every character, in line heights.</summary>
	const float CharWidth = 0.5f;

	[SerializeField] UIFont mFont;
	[SerializeField] string mText = "";
	public bool multiLineRTL;

	public UIFont font { get { return mFont; } set { if (mFont != value) { mFont = value; MarkAsChanged(); } } }

	public string text
	{
		get { return mText; }
		set { value = value ?? ""; if (mText != value) { mText = value; MarkAsChanged(); } }
	}

	/// <summary>Widest line times the character width, by the number of lines (in units of the scale, the line height).</summary>
	public override Vector2 relativeSize
	{
		get
		{
			if (mText.Length == 0) return Vector2.zero;
			string[] lines = mText.Split('\n');
			int widest = 0;
			foreach (string line in lines) widest = Mathf.Max(widest, line.Length);
			return new Vector2(widest * CharWidth, lines.Length);
		}
	}

	/// <summary>Also scales the label to its font's pixel height.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mFont == null) return;
		float s = mFont.size * mFont.pixelSize;
		transform.localScale = new Vector3(s, s, 1f);
	}
}
