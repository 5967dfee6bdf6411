public partial class ScreenViewMetricEvent
{
	/// <summary>
	/// True for the whole of the first session on this device. Decided on the first call, which
	/// also records that the app has now been booted.
	/// </summary>
	private static bool IsFirstBoot()
	{
		if (isFirstBoot == LateBool.UNINITIALISED) {
			isFirstBoot = PersistantStore.GetBool(HAS_USER_BOOTED_APP, false) ? LateBool.NO : LateBool.YES;
			if (isFirstBoot == LateBool.YES) {
				PersistantStore.SaveBool(HAS_USER_BOOTED_APP, true);
				PersistantStore.Sync();
			}
		}
		return isFirstBoot == LateBool.YES;
	}
}
