/// <summary>
/// Analytics of the prompt asking the player to share the game.
/// </summary>
public static class SharePromptMetricEvent
{
	public static void SharePromptMetricEventDisplayed()
	{
		GameMetrics.SendEvent("Share Prompt Displayed");
	}
	
	public static void RegisterPositiveResponse()
	{
		GameMetrics.SendEvent("Share Prompt Response", "Response", "Yes");
	}
	
	public static void RegisterNegativeResponse()
	{
		GameMetrics.SendEvent("Share Prompt Response", "Response", "No");
	}
}
