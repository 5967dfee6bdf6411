/*
 * Routes external links on Android through static Java methods on the class named by the Android
 * settings' activityName, passing an app package, an app URL and a fallback URL. The more-games
 * and rate links use Unity's Application.OpenURL when no store package name is set, and otherwise
 * go through OpenAppLink without needing the app to be running.
 */
using UnityEngine;

public class AndroidUtils {
	
	public static void OpenFacebookAppPageLink() {
		OpenAppLink("com.facebook.katana", "fb://profile/000000000000000", "http://www.facebook.com/ExamplePage", true);
	}
	
	public static void OpenAppLink(string appPackageName, string appUrl, string fallbackUrl, bool requiresAppToBeRunning) {			
		// The using block disposes the Java class reference after each call, so the class is
		// looked up again on every call.
		using (AndroidJavaClass jc = new AndroidJavaClass(GameConfiguration.GetGameSettings<GameSettingsAndroid>().activityName)) {
			jc.CallStatic("OpenAppLink",appPackageName, appUrl, fallbackUrl, requiresAppToBeRunning);
		}
	}
	
	public static bool DoesAppPackageNameExist(string appPackageName) {
		using (AndroidJavaClass jc = new AndroidJavaClass(GameConfiguration.GetGameSettings<GameSettingsAndroid>().activityName)) {
			return jc.CallStatic<bool>("DoesAppPackageNameExist", appPackageName);
		}
	}
	
	public static void OpenMoreGamesLink() {
		if (string.IsNullOrEmpty(GameConfiguration.GetAppstorePackageName())) {
			Application.OpenURL(GameConfiguration.GetMoreGamesLink());
		} else {
			OpenAppLink(
				GameConfiguration.GetAppstorePackageName(),
				GameConfiguration.GetMoreGamesLink(), 
				GameConfiguration.GetMoreGamesLinkFallback(),
				requiresAppToBeRunning:false);
		}
	}
	
	public static void OpenRateMyAppLink() {
		if (string.IsNullOrEmpty(GameConfiguration.GetAppstorePackageName())) {
			Application.OpenURL(GameConfiguration.GetRateMyAppUrl());
		} else {
			OpenAppLink(GameConfiguration.GetAppstorePackageName(), GameConfiguration.GetRateMyAppUrl(), string.Empty, requiresAppToBeRunning:false);
		}
	}
}
