/*
 * Names three encodings a value can take: Bcd, Byte and Ascii.
 */
namespace PelviNix.Models
{
    public enum ValueType
    {
        Bcd,
        Byte,
        Ascii
    }
}
