// Stand-in for NGUI's UICamera (turns touches on its camera into UI events), with the host's way in: Click, Press and Drag deliver the events a finger would.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public bool useTouch = true;

	bool TakesTouches { get { return enabled && useTouch && gameObject.activeInHierarchy; } }

	/// <summary>Whether a touch reaches go: decided by the nearest UICamera above it (NGUI's root, camera, panels
	/// layout), else by the UICamera right under its root (a camera beside the screens, as MenuManager's), or, for an
	/// object under neither, by any UICamera in the scene.</summary>
	static bool Reaches(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			UICamera cam = t.GetComponent<UICamera>();
			if (cam != null) return cam.TakesTouches;
		}
		foreach (Transform t in go.transform.root)
		{
			UICamera cam = t.GetComponent<UICamera>();
			if (cam != null) return cam.TakesTouches;
		}
		foreach (UICamera cam in (UICamera[])FindObjectsOfType(typeof(UICamera)))
			if (cam.TakesTouches) return true;
		return false;
	}

	/// <summary>A tap on go: OnPress(true), OnPress(false) and OnClick() to its components. False when no touch reaches it.</summary>
	public static bool Click(GameObject go)
	{
		if (!Reaches(go)) return false;
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
		return true;
	}

	/// <summary>A finger put down on go (true) or lifted (false): OnPress to its components. False when no touch reaches it.</summary>
	public static bool Press(GameObject go, bool pressed)
	{
		if (!Reaches(go)) return false;
		go.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
		return true;
	}

	/// <summary>A finger moving by delta while on go: OnDrag(delta) to its components. False when no touch reaches it.</summary>
	public static bool Drag(GameObject go, Vector2 delta)
	{
		if (!Reaches(go)) return false;
		go.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
		return true;
	}
}
