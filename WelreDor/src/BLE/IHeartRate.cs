using System.Collections.Generic;


namespace WelreDor.BLE
{
    /// <summary>
    /// Interface to a class managing connections to all available heart rate monitors
    /// </summary>
    interface IHeartRate
    {
        /// <summary>
        /// the heart rate source for INCLINE HR and SPEED HR signals
        /// </summary>
        HeartRateSender FiveKHzSender { get; }
        /// <summary>
        /// Only this event carries a payload; handlers of the other events get plain EventArgs and
        /// must read the matching property or method themselves.
        /// </summary>
        event System.EventHandler<HeartRateEventArgs> HeartRateChanged;
        event System.EventHandler DevicesChanged;
        /// <summary>
        /// Subscribers should re-read IsHeartRateFunctionAvailable when this fires.
        /// </summary>
        event System.EventHandler HeartRateAvailibilityChanged;
        /// <summary>
        /// Pairs with GetSource and SetSource.
        /// </summary>
        event System.EventHandler CurrentSenderChanged;

        void SetFiveKHzHeartRate(SingleHeartRate newHR);
        void ApplicationClosing();
        void Open();

        bool IsHeartRateFunctionAvailable
        { get; }

        SingleHeartRate CurrentHeartRate
        { get; set; }
        /// <summary>
        /// Returns the actual current HR sender.
        /// </summary>
        HeartRateSender GetSource();
        /// <summary>
        /// This is the one who sets the source 
        /// </summary>
        void SetSource(HeartRateSender sender);

        /// <summary>
        /// Dictionary "Address -> opened HR Sender"
        /// </summary>
        Dictionary<string, HeartRateSender> DevicesInRange
        { get; }
        /// <summary>
        /// The address is a string, the same key type used by DevicesInRange.
        /// </summary>
        void ConnectToSender(string address);
        void DisconnectSender(string address);
    }
}
