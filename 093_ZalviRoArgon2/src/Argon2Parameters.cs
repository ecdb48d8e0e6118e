namespace ZalviRo.Argon2
{
    /// <summary>
    /// The parts of an encoded Argon2 string "$argon2id$v=19$m=..,t=..,p=..$salt$hash".
    /// </summary>
    public class Argon2Parameters
    {
        public string OriginalString { get; set; }
        public string Algorithm { get; set; }
        public int Version { get; set; }
        public int MemoryCost { get; set; }
        public int TimeCost { get; set; }
        public int Parallelism { get; set; }
        public byte[] Salt { get; set; }
        public byte[] Hash { get; set; }

        public static Argon2Parameters Parse(string argon2Hash)
        {
            return Wrapper.Parse(argon2Hash);
        }
    }
}
