/*
 * Holds the state of one BLE peer: its address, name, connection state, battery level, averaged
 * RSSI, discovered services and characteristics, and latest heart rate. The BatteryLevel and
 * ConnectionState setters and SetHeartRate raise their events on every call, even when the value
 * does not change. AddRSSI raises RSSIChanged only once for every four samples.
 */
using System;
using System.Collections.Generic;

namespace WelreDor.BLE
{
    public class HeartRateSender
    {
        public string Address = "";
        public string DisplayName = "";
        public DateTime LastAdvertisingPacket = DateTime.MinValue;

        #region battery

        /// <summary>
        /// Starts at -1, but the constructor always overwrites it through BatteryLevel.
        /// </summary>
        sbyte MyBatteryLevel = -1;
        public sbyte BatteryLevel
        {
            get { return MyBatteryLevel; }
            // Raises the event on every assignment, including repeats of the same level.
            set
            {
                MyBatteryLevel = value;
                if (BatteryStateChanged != null)
                    BatteryStateChanged(this, new EventArgs());

            }
        }
        #endregion
        #region rssi
        object LockRSSI = new object();
        /// <summary>
        /// Holds the last four-sample average. The constructor sets it directly, which skips
        /// averaging and raises no event.
        /// </summary>
        sbyte MyRSSI = -1;

        /// <summary>
        /// Sums samples under LockRSSI, and every fourth call stores their mean and resets the sum
        /// and count. The cast truncates toward zero: -60, -61, -62, -63 give a sum of -246, and
        /// -246 / 4.0 = -61.5, stored as -61.
        /// </summary>
        public void AddRSSI(sbyte rssi)
        {
            lock (LockRSSI)
            {
                RSSISum += rssi;
                RSSICount++;
                if (RSSICount == 4)
                {
                    MyRSSI = (sbyte)(RSSISum / 4.0);
                    RSSISum = 0;
                    RSSICount = 0;
                    // Handlers run while LockRSSI is still held.
                    if (RSSIChanged != null)
                    {
                        RSSIChanged(this, new EventArgs());
                    }
                }
            }
            #endregion
        }
        /// <summary>
        /// Four sbyte samples sum to between -512 and 508, which fits in a short.
        /// </summary>
        short RSSISum = 0;
        byte RSSICount = 0;
        public sbyte RSSI
        {
            get
            {
                return MyRSSI;
            }
        }
        public byte connectionHandle = 0xFF;



        public SingleHeartRate CurrentHeartRate;
        public struct Services
        {
            public ushort StartingHandle;
            public ushort EndHandle;
            public byte[] UUId;
            /// <summary>
            /// Reads the bytes from last to first as two hex digits each, so {0x34, 0x12} gives
            /// "1234". It throws if UUId is null, as it is in a default struct.
            /// </summary>
            public string GetUUIDString
            {
                get
                {
                    string retVal = "";
                    for (int i = UUId.Length - 1; i >= 0; i--)
                    {
                        retVal += UUId[i].ToString("X2");
                    }
                    return retVal;
                }
            }
            public Services(ushort start, ushort end, byte[] uuid)
            {
                StartingHandle = start;
                EndHandle = end;
                UUId = uuid;
            }
        }
        public List<Services> MyServices = new List<Services>();
        public struct CharacteristicsInfo
        {
            public ushort Handle;
            public byte[] UUID;
            public CharacteristicsInfo(ushort handle, byte[] uuid)
            {
                Handle = handle;
                UUID = uuid;
            }
        }
        public List<CharacteristicsInfo> MyCharacteristics = new List<CharacteristicsInfo>();
        #region constructor
        public HeartRateSender(string address, string friendlyName, SingleHeartRate hr, ConnectionStateEnum connectionState, sbyte batteryLevel, sbyte rssi, byte[] addressBytes, byte addresstype)
        {
            LastAdvertisingPacket = System.DateTime.Now;
            // No handler can be attached before the constructor returns, so these property setters
            // raise nothing here.
            ConnectionState = connectionState;
            Address = address;
            DisplayName = friendlyName;
            CurrentHeartRate = hr;
            this.BatteryLevel = batteryLevel;
            this.MyRSSI = rssi;
            this.AddressBytes = addressBytes;
            this.AddressType = addresstype;
        }

        #endregion

        #region connectionstate
        ConnectionStateEnum MyConnectionState = ConnectionStateEnum.Disconnected;
        public ConnectionStateEnum ConnectionState
        {
            get
            {
                return MyConnectionState;
            }
            set
            {
                MyConnectionState = value;
                if (IsConnectedChanged != null)
                    IsConnectedChanged(this, new EventArgs());
            }
        }
        #endregion
        #region event handler
        public event EventHandler<HeartRateEventArgs> HeartRateChanged;
        public event EventHandler IsConnectedChanged;
        public event EventHandler BatteryStateChanged;
        public event EventHandler RSSIChanged;

        #endregion
        #region enums
        /// <summary>
        /// Values are not in listed order: Disconnected is 0 and Pending is 1, while
        /// Pending_FindInfoHR (7) is higher than Connected (6). Numeric comparisons do not follow
        /// this list.
        /// </summary>
        public enum ConnectionStateEnum
        {
            Disconnected,
            Pending,
            Pending_GetServices = 2,
            Pending_FindInfoHR = 7,
            Pending_Waiting_newState = 3,
            Pending_FindInfoBattery = 4,
            Pending_ReadBatteryValue = 5,
            Pending_WaitingForNotifyAck = 88,
            Connected = 6,
        }
        #endregion
        #region method declarations
        /// <summary>
        /// Stores the reading first, so handlers that read CurrentHeartRate see the new value, then
        /// passes the same object in the event arguments.
        /// </summary>
        public void SetHeartRate(SingleHeartRate newHR)
        {
            CurrentHeartRate = newHR;
            if (HeartRateChanged != null)
                HeartRateChanged(this, new HeartRateEventArgs(newHR));
        }
        public byte AddressType;
        public byte[] AddressBytes;
        #endregion
    }
}
