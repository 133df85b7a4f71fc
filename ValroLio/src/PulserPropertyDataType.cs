/*
 * Codes for a setting's data type in scalar and array forms; NUM_DATA_TYPES equals 13, the count
 * of members before it.
 */
namespace ValroLio
{
    public enum PulserPropertyDataType
    {
        INTEGER = 0,
        BYTE = 1,
        DOUBLE = 2,
        BOOLEAN = 3,
        STRING = 4,
        BYTE_ARRAY = 5,
        INTEGER_ARRAY = 6,
        DOUBLE_ARRAY = 7,
        BOOLEAN_ARRAY = 8,
        STRING_ARRAY = 9,
        ENUM = 10,
        ID = 11,
        OTHER = 12,
        NUM_DATA_TYPES = 13
    }
}
