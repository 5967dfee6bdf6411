/*
 * Declares a class with no members, so it holds no state and offers no behaviour.
 */
using UnityEngine;

public class DebugTimer {
}
