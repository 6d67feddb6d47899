/*
 * Byte order choice: big-endian or little-endian, in that declaration order.
 */
namespace InterMsg
{
    public enum Endian
    {
        BIG_ENDIAN,
        LITTLE_ENDIAN
    }
}
