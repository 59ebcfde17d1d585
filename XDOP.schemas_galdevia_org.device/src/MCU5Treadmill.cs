/*
 * Binds the shared device logic to the MCU5 treadmill device type, which requires ten services:
 * the six of the MCU4 treadmill plus TangoBP, Profiles, MCU5FlashUpdate and Logger.
 */
namespace XDOP.schemas_galdevia_org.device
{
    public class MCU5Treadmill : DeviceObjectBase, IDMCU5Treadmill
    {
        /// <summary>
        /// Every listed id has a case in Wrap; a device lacking any one of them makes Connect
        /// throw.
        /// </summary>
        public MCU5Treadmill()
            : base(ClassDeviceType,
                "urn:schemas-galdevia-org:serviceId:TangoBP",
                "urn:schemas-galdevia-org:serviceId:Profiles",
                "urn:schemas-galdevia-org:serviceId:GeneralConfig",
                "urn:schemas-galdevia-org:serviceId:UserControl",
                "urn:schemas-galdevia-org:serviceId:Options",
                "urn:schemas-galdevia-org:serviceId:DirectControl",
                "urn:schemas-galdevia-org:serviceId:Terminal",
                "urn:schemas-galdevia-org:serviceId:Measures",
                "urn:schemas-galdevia-org:serviceId:MCU5FlashUpdate",
                "urn:schemas-galdevia-org:serviceId:Logger")
        {
        }

        /// <summary>
        /// Passed by the constructor as the type the finder searches for.
        /// </summary>
        public static string ClassDeviceType
        {
            get { return @"urn:schemas-galdevia-org:device:MCU5Treadmill:1"; }
        }
    }
}
