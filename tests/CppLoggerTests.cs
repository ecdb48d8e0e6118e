using System.IO;
using Xunit;
using ZalviRo.Core.Cpp.Loggers;

namespace Backend.Tests
{
    public class CppLoggerTests
    {
        [Fact]
        public void LinesAreAppendedToTheFile()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "log.txt");
            using (var writer = new SimpleLogFileWriter(file))
            {
                writer.WriteLine("first");
                writer.Write("sec");
                writer.WriteLine("ond");
            }
            using (var again = new SimpleLogFileWriter(file))
            {
                ((ILogFileWriter)again).WriteLine("third");
            }
            Assert.Equal(new[] { "first", "second", "third" }, File.ReadAllLines(file));
        }
    }
}
