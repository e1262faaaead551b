/*
 * Pairs a display name with a two-byte acquirer id, and keeps a fixed table of such pairs plus two
 * ready-made entries.
 */
namespace PelviNix.Models
{
    /// <summary>
    /// Readonly only at the field level: the AcqId array can still be changed through the reference
    /// it returns.
    /// </summary>
    public readonly struct Bank
    {
        public string Name { get; }
        public byte[] AcqId { get; }

        public Bank(string name, byte[] val)
        {
            Name = name;
            AcqId = val;
        }
    }

    public static class Banks
    {
        /// <summary>
        /// Holds 25 entries, each a name with a two-byte id stored as raw bytes, in the order
        /// listed.
        /// </summary>
        private static readonly Bank[] KnownBanks =
        {
            new Bank(name: "ZIRAAT BANKASI", val: new byte[] { 0x0, 0x10 }),
            new Bank(name: "VAKIF BANKASI", val: new byte[] { 0x0, 0x15 }),
            new Bank(name: "TURKIYE FINANS BANKASI", val: new byte[] { 0x2, 0x06 }),
            new Bank(name: "TURKISH BANK", val: new byte[] { 0x0, 0x96 }),
            new Bank(name: "TEKSTILBANK", val: new byte[] { 0x1, 0x09 }),
            new Bank(name: "SEKERBANK", val: new byte[] { 0x0, 0x59 }),
            new Bank(name: "INGBANK", val: new byte[] { 0x0, 0x99 }),
            new Bank(name: "MILLENIUM", val: new byte[] { 0x1, 0x03 }),
            new Bank(name: "KUVEYTTURK", val: new byte[] { 0x2, 0x05 }),
            new Bank(name: "HALKBANK", val: new byte[] { 0x0, 0x12 }),
            new Bank(name: "FINANSBANK", val: new byte[] { 0x1, 0x11 }),
            new Bank(name: "DENIZBANK", val: new byte[] { 0x1, 0x34 }),
            new Bank(name: "CITIBANK", val: new byte[] { 0x0, 0x92 }),
            new Bank(name: "BANK ASYA", val: new byte[] { 0x2, 0x08 }),
            new Bank(name: "ANADOLU BANK", val: new byte[] { 0x1, 0x35 }),
            new Bank(name: "ABANK", val: new byte[] { 0x1, 0x24 }),
            new Bank(name: "ALBARAKA TURK", val: new byte[] { 0x2, 0x03 }),
            new Bank(name: "FORTIS", val: new byte[] { 0x0, 0x71 }),
            new Bank(name: "TEB", val: new byte[] { 0x0, 0x32 }),
            new Bank(name: "HSBC", val: new byte[] { 0x1, 0x23 }),
            new Bank(name: "IS BANKASI", val: new byte[] { 0x0, 0x64 }),
            new Bank(name: "YAPI KREDI", val: new byte[] { 0x0, 0x67 }),
            new Bank(name: "GARANTI BANKASI", val: new byte[] { 0x0, 0x62 }),
            new Bank(name: "AKBANK", val: new byte[] { 0x0, 0x46 }),
            new Bank(name: "ZIRAAT KATILIM", val: new byte[] { 0x2, 0x09 })
        };

        /// <summary>
        /// These two properties are built as separate instances with their own arrays. Each matches
        /// one table entry in name and bytes, so changing one of them does not touch the table.
        /// </summary>
        public static Bank Teb { get; } = new Bank(name: "TEB", val: new byte[] { 0x0, 0x32 });
        public static Bank DenizBank { get; } = new Bank(name: "DENIZBANK", val: new byte[] { 0x1, 0x34 });
    }
}
