/*
 * Adds string entries that are protected when written and unprotected when read to
 * IReadWriteConfig.
 */
namespace ZalviRo.Data.Ddi.Common
{
    public interface IReadWriteConfigWithEncryption : IReadWriteConfig
    {
        string GetCryptedProfileString(string section, string entry, string def);
        void WriteCryptedProfileString(string section, string entry, string val);
    }
}
