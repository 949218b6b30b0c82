/*
 * Builds an install-tracking URL by putting the advertising identifier in place of the {idfa}
 * placeholder; as shown, the tracking check returns false, so FormatInstallTrackUrl returns null.
 */
using System;
using UnityEngine;


public class AdvertisingSupport {
		public static string FormatInstallTrackUrl (string trackInstallUrl)
		{
			if ((trackInstallUrl != null) && DraperAdvertisingTrackingEnabled()) {
				var idfa = DraperAdvertisingIdentifier();

				return trackInstallUrl.Replace("{idfa}", idfa);
			}
			return null;
		}

		// Advertising Identifier
		private static string DraperAdvertisingIdentifier()
	{		
			return null; 
	}

		private static bool DraperAdvertisingTrackingEnabled()
	{
			return false; 
	}
}
