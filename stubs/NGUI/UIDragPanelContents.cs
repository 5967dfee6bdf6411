// Stand-in for NGUI's UIDragPanelContents: hands presses and drags on its object on to the UIDraggablePanel above it.
using UnityEngine;

public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;

	void Start()
	{
		for (Transform t = transform.parent; draggablePanel == null && t != null; t = t.parent)
			draggablePanel = t.GetComponent<UIDraggablePanel>();
	}

	void OnPress(bool pressed)
	{
		if (enabled && draggablePanel != null) draggablePanel.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && draggablePanel != null) draggablePanel.Drag(delta);
	}
}
