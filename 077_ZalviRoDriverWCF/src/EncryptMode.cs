/*
 * Short-based mode values that PwdMgr passes to ZalviRoCrypt.SetKey.
 */
namespace ZalviRo.Driver.WCF
{
    public enum EncryptMode : short
    {
        EN0 = 0,
        DE1 = 1,
        RijndaelManaged = 2
    }
}
