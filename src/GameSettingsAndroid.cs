/*
 * Android settings; activityName and appstorePackageName feed the link helpers.
 */
using System;
using UnityEngine;

[Serializable]
public class GameSettingsAndroid : GameSettings {
	[SerializeField]
	public string appstorePackageName;
	
	[SerializeField]
	public string activityName;
	
	[SerializeField]
	public string flurryName;
}
