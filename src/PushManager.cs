/*
 * Computes the hours left until the local-time quiet window ends.
 */
using UnityEngine;
using System;

public class PushManager : MonoBehaviour {
	
	public MenuLevelSequences menuLevelSequences;
	public int numHoursToQueue = 24;
	public int avoidMsgBeforeHour = 8;
    public int avoidMsgAfterHour = 22;
       
	public int hoursToGetOutOfQuietTime {
		get {
			int currentHour = System.DateTime.Now.Hour;
			// With the defaults, hour 5 gives 8-5=3 and hour 23 gives (24-23)+8=9; hour 22 itself
			// returns 0.
			if (currentHour < avoidMsgBeforeHour){
				return avoidMsgBeforeHour - currentHour;
			} else if (currentHour > avoidMsgAfterHour){
				return (24 - currentHour) + avoidMsgBeforeHour;
			} else {
				return 0;
			}
		}
	}
}
