/*
 * Provides one lazily created shared instance which, when first created, subscribes to heart-rate
 * change events raised by the heart-rate manager's shared instance.
 */
using System;
using System.IO.Ports;


namespace WelreDor.BLE
{
    public class MCU5_HR_Injection
    {
        private static MCU5_HR_Injection MyInstance = null;
        private static Object LockMe = new Object();

        public static MCU5_HR_Injection Instance
        {
            get
            {
                // The lock makes concurrent first callers see a single instance, so the
                // constructor, and with it the event subscription, runs only once.
                lock (LockMe)
                {
                    if (MyInstance == null)
                    {
                        MyInstance = new MCU5_HR_Injection();
                    }
                }
                return MyInstance;
            }
        }

        private MCU5_HR_Injection()
        {
            HeartRateManager.Instance.HeartRateChanged += new EventHandler<HeartRateEventArgs>(Instance_HeartRateChanged);
        }

        void Instance_HeartRateChanged(object sender, HeartRateEventArgs e)
        {
        }
    }
}
