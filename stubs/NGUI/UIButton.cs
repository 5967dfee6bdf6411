// Stand-in for NGUI's UIButton (tints its widget on hover and press; nothing is drawn here, so it holds no state).
using UnityEngine;

public class UIButton : MonoBehaviour
{
}
