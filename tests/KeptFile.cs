using System;
using System.IO;

namespace Backend.Tests
{
    /// <summary>
    /// A file a test changes (an INI of the product's settings folder), left as the test found it:
    /// on Dispose its bytes are written back, or it is deleted where there was none.
    /// </summary>
    sealed class KeptFile : IDisposable
    {
        readonly string _path;
        readonly byte[] _before;

        public KeptFile(string path)
        {
            _path = path;
            _before = File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        public void Dispose()
        {
            if (_before == null)
                File.Delete(_path);
            else
                File.WriteAllBytes(_path, _before);
        }
    }
}
