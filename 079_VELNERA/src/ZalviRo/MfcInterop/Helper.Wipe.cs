namespace ZalviRo.MfcInterop
{
    partial class Helper
    {
        /// <summary>
        /// Overwrites the characters of the string in place with zeros, so the content no
        /// longer stands in memory once the caller is done with it.
        /// </summary>
        public static unsafe void WipeString(string s, bool unused)
        {
            if (s == null)
            {
                return;
            }
            fixed (char* p = s)
            {
                for (int i = 0; i < s.Length; i++)
                {
                    p[i] = '\0';
                }
            }
        }
    }
}
