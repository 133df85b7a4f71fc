/*
 * Access forms as bits: DIRECT_ONLY 0x1 and INDEX_ONLY 0x2 combine into INDEX_AND_DIRECT 0x3.
 */
namespace ValroLio
{
    public enum PulserSettingAccessType
    {
        UNSUPPORTED = 0x0,
        DIRECT_ONLY = 0x1,
        INDEX_ONLY = 0x2,
        INDEX_AND_DIRECT = 0x3
    }
}
