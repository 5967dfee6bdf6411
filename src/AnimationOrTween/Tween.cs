using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// Animation direction. Forward is automatic, reverse is manual,
	/// and toggle will modify the direction automatically based on
	/// which direction the tween is currently playing.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// The numeric values are signs, so -1, 0 and 1 can be compared or multiplied with a
		/// playback direction.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	/// <summary>
	/// Action to perform when the tween has finished playing in reverse.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// Don't do anything (default).
		/// </summary>

		DoNotDisable = 0,

		/// <summary>
		/// Disable the object on reverse.
		/// </summary>

		DisableAfterReverse = -1,

		/// <summary>
		/// Disable the object on forward.
		/// </summary>

		DisableAfterForward = 1,
	}

	/// <summary>
	/// Whether you wish to enable or disable an animated object before starting the tween.
	/// </summary>

	public enum EnableCondition
	{
		/// <summary>
		/// Leave the game object alone (default).
		/// </summary>

		DoNothing = 0,

		/// <summary>
		/// If the animated object is disabled, enable it before playing this tween.
		/// This is useful if the object was disabled to begin with and you want to animate it into view.
		/// If you activate this setting and you want the tween to start in the property set by the tween,
		/// don't forget to also set 'keep' to 'JustEnabled'
		/// </summary>

		EnableThenPlay = 1,
	}
}
