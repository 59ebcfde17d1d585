/*
 * Hands out one shared IHeartRate, fetched from BLED112_API.Instance on the first read of Instance
 * and reused on every later read.
 */
namespace WelreDor.BLE
{
    class HeartRateManager
    {

        private static IHeartRate MyInstance = null;
        private static object LockMe = new object();

        public HeartRateManager()
        {

        }
        public static IHeartRate Instance
        {
            get
            {
                // The lock stops concurrent first reads from each fetching and storing the
                // instance.
                lock (LockMe)
                {
                    if (MyInstance == null)
                    {
                        MyInstance = BLED112_API.Instance;
                    }
                }
                return MyInstance;
            }
        }


    }
}
