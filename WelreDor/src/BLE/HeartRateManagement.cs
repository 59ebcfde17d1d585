/*
 * Keeps one lazily created HeartRateManagement, reached through Instance; the private constructor
 * stops other code from creating more.
 */
using System;

namespace WelreDor.BLE {
	public class HeartRateManagement {

		private static Object LockMe = new Object();
		private static HeartRateManagement MyInstance = null;

		private HeartRateManagement() {
		}
		public static HeartRateManagement Instance {
			get
			{
				// The lock makes concurrent first calls create just one instance.
				lock (LockMe) {
					if( MyInstance == null ) {
						MyInstance = new HeartRateManagement();
					}
				}
				return MyInstance;
			}
		}
	}
}
