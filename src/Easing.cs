/// <summary>
/// Easing curves over t in [0, 1]; each gives 0 at 0 and 1 at 1.
/// </summary>
public class Easing {

	public enum EasingType {
		Linear,
		Cubic
	}

	public static float EaseIn(float t, EasingType type) {
		switch (type) {
		case EasingType.Cubic:
			return t * t * t;
		default:
			return t;
		}
	}

	/// <summary>
	/// Eases in over the first half and out over the second, symmetrically.
	/// </summary>
	public static float EaseInOut(float t, EasingType type) {
		if (t < 0.5f) {
			return EaseIn(t * 2, type) / 2;
		}
		return 1 - EaseIn((1 - t) * 2, type) / 2;
	}
}
