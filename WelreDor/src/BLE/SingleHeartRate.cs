/*
 * Holds one heart-rate reading with its value, RR intervals, the IsFiveKHz flag and the peer
 * address it came from. The constructor keeps the given list reference and does not copy it.
 */
using System;
using System.Collections.Generic;

namespace WelreDor.BLE
{
    public class SingleHeartRate
    {
        public bool IsFiveKHz;
        public string BlePeerAddress = "";
        public UInt32 Value;
        public List<UInt16> RRIntervalls;
        public SingleHeartRate(UInt32 value, List<UInt16> rrIntervalls, bool isFiveKHz, string blePeerAddress)
        {
            Value = value;
            RRIntervalls = rrIntervalls;
            this.IsFiveKHz = isFiveKHz;
            this.BlePeerAddress = blePeerAddress;
        }
    }
}
