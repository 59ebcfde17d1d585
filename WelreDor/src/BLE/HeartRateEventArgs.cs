/*
 * Carries one SingleHeartRate reading to handlers of a heart-rate change event.
 */
namespace WelreDor.BLE
{
    using System;

    public class HeartRateEventArgs : EventArgs
    {
        public SingleHeartRate NewHeartRate;

        public HeartRateEventArgs(SingleHeartRate heartRate)
        {
            this.NewHeartRate = heartRate;
        }
    }
}
