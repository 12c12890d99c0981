/*
 * Exposes the device's internet reachability as read from iPhoneSettings.
 */
using UnityEngine;

public static class InternetHelper {
	
	public static iPhoneNetworkReachability InternetReachability {
		get {
			return iPhoneSettings.internetReachability;
		}
	}
}
