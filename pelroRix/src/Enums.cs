namespace pelroRix
{
    /// <summary>
    /// Index of each unit in the speed unit lists (km/h, m/s, mph).
    /// </summary>
    public enum SpeedScaleEnum { Kmh = 0, ms = 1 }

    public static class ControlProtocol
    {
        /// <summary>
        /// The option byte of SetDriveSpeed. The cool-down on the V1/V2 boards sends 3, as the
        /// countdown dialog does.
        /// </summary>
        public enum DriveSpeedOptions { CockpitRemote = 3 }
    }
}
