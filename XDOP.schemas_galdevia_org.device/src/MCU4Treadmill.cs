/*
 * Binds the shared device logic to the MCU4 treadmill device type; Connect fails unless the device
 * found offers all six listed services.
 */
namespace XDOP.schemas_galdevia_org.device
{
    public class MCU4Treadmill : DeviceObjectBase, IDMCU4Treadmill
    {
        public MCU4Treadmill()
            : base(ClassDeviceType,
                "urn:schemas-galdevia-org:serviceId:GeneralConfig",
                "urn:schemas-galdevia-org:serviceId:UserControl",
                "urn:schemas-galdevia-org:serviceId:Options",
                "urn:schemas-galdevia-org:serviceId:DirectControl",
                "urn:schemas-galdevia-org:serviceId:Terminal",
                "urn:schemas-galdevia-org:serviceId:Measures")
        {
        }

        /// <summary>
        /// Static, so the type is known without an instance; the constructor passes it to the base
        /// as the type the finder searches for.
        /// </summary>
        public static string ClassDeviceType
        {
            get { return @"urn:schemas-galdevia-org:device:MCU4Treadmill:1"; }
        }
    }
}
