/*
 * Declares the device models decoded from replies and the reset modes sent in the reset command.
 */
namespace Client.Business
{
    public enum DeviceType
    {
        BRADEDEX_M2,
        BRADEDEX_M3,
        BRADEDEX_M3_OLR,
        BRADEDEX_M3_CHICKENTRACKER
    };

    public enum DeviceResetType
    {
        DefaultFactoryReset = 0x00,
        HardFactoryReset = 0x01
    };
}
