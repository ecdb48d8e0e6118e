using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using Microsoft.CSharp;
using Xunit;
using ZalviRo.dordelix.Strings;

namespace Backend.Tests
{
    public class FoundationTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "zr" + Guid.NewGuid().ToString("N"));

        public FoundationTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        [Fact]
        public void IniReadsBackWrittenValuesAndDefaultsMissingOnes()
        {
            var ini = new ZalviRo.Core.Win32.Ini { PrivatePath = dir };
            ini.WriteProfileString("General", "Name", "Alpha", "app.ini");
            ini.WriteProfileInt("General", "Port", 8080, "app.ini");
            ini.WriteProfileULong("General", "Mask", 255, true, "app.ini");
            Assert.Equal("Alpha", ini.GetProfileString("general", "NAME", "none", "app.ini"));
            Assert.Equal("none", ini.GetProfileString("General", "Missing", "none", "app.ini"));
            Assert.Equal("none", ini.GetProfileString("General", "Name", "none", "other.ini"));
            Assert.Equal(8080, ini.GetProfileInt("General", "Port", -1, "app.ini"));
            Assert.Equal(-1, ini.GetProfileInt("Other", "Port", -1, "app.ini"));
            Assert.Equal(255UL, ini.GetProfileULong("General", "Mask", 0, "app.ini"));
        }

        [Fact]
        public void IniListsSectionsAndKeysAndRemovesThem()
        {
            var ini = new ZalviRo.Core.Win32.Ini { PrivatePath = dir };
            ini.WriteProfileString("A", "one", "1", "list.ini");
            ini.WriteProfileString("A", "two", "2", "list.ini");
            ini.WriteProfileString("B", "three", "3", "list.ini");
            Assert.Equal(new[] { "A", "B" }, ini.ReadSections("list.ini"));
            Assert.Equal(new[] { "one", "two" }, ini.ReadSection("A", "list.ini"));
            ini.RemoveEntry("A", "one", "list.ini");
            ini.RemoveSection("B", "list.ini");
            Assert.Equal(new[] { "A" }, ini.ReadSections("list.ini"));
            Assert.Equal(new[] { "two" }, ini.ReadSection("A", "list.ini"));
        }

        [Fact]
        public void UnicodeIniKeepsTextThatAnsiCannotHold()
        {
            var ini = new ZalviRo.dordelix.Misc.__Ini(dir);
            ini.WriteProfileString("Sources", "Alias", "Zürich Ωμέγα", "aliases.ini");
            Assert.Equal("Zürich Ωμέγα", ini.GetProfileString("Sources", "Alias", "", "aliases.ini"));
            byte[] raw = File.ReadAllBytes(Path.Combine(dir, "aliases.ini"));
            Assert.Equal(new byte[] { 0xFF, 0xFE }, new[] { raw[0], raw[1] });
        }

        [Fact]
        public void LikeMatchesStarsAndQuestionMarks()
        {
            Assert.True("report.txt".Like("r*.t?t"));
            Assert.False("report.txt".Like("r*.doc"));
            Assert.True("ab".Like("ab**"));
            Assert.False("abc".Like("ab"));
        }

        [Fact]
        public void SmartSubStringClampsInsteadOfThrowing()
        {
            Assert.Equal("bc", "abc".SmartSubString(1, 10));
            Assert.Equal("", "abc".SmartSubString(5));
            Assert.Equal("", "abc".SmartSubString(1, -1));
        }

        [Fact]
        public void SplitStringsAndNonStringsClosesAStringAfterAnEscapedLetter()
        {
            var pieces = @"a='x\ny' and b='z'".SplitStringsAndNonStrings("'", '\\');
            Assert.Equal(new[] { "a=", @"'x\ny'", " and b=", "'z'" }, System.Linq.Enumerable.Select(pieces, p => p.Str));
            Assert.Equal(new[] { false, true, false, true }, System.Linq.Enumerable.Select(pieces, p => p.IsString));
        }

        [Fact]
        public void SecureStringRoundTripGivesTheSameText()
        {
            var secure = "p@ss wörd".ToSecureString();
            Assert.Equal("p@ss wörd", secure.ToNonSecureString());
        }

        [Fact]
        public void MultipleFilesStreamNamesTheFileBeingRead()
        {
            string a = Path.Combine(dir, "a.txt"), b = Path.Combine(dir, "b.txt");
            File.WriteAllText(a, "ab");
            File.WriteAllText(b, "cd");
            using (var stream = new ZalviRo.dordelix.IO.Streams.MultipleFilesReaderStream(new[] { a, b }))
            {
                var buffer = new byte[2];
                stream.Read(buffer, 0, 2);
                Assert.Equal(a, stream.Currentfile);
                stream.Read(buffer, 0, 2);
                Assert.Equal(b, stream.Currentfile);
            }
        }

        [Fact]
        public void ResolverFindsAnAssemblyByPrefixInAFolder()
        {
            // mcs names the assembly after the file it compiles to; the folder then holds it under another name.
            var options = new CompilerParameters { OutputAssembly = Path.Combine(dir, "ZrProbe.Renamed.dll") };
            var result = new CSharpCodeProvider().CompileAssemblyFromSource(options, "namespace ZrProbe { public class Thing { } }");
            Assert.Empty(result.Errors);
            File.Move(Path.Combine(dir, "ZrProbe.Renamed.dll"), Path.Combine(dir, "zrprobe.lib.dll"));

            var hook = new MidaTia.MidaTiaO();
            hook.InstallZalviRoResolver(dir, "*.dll", "zrprobe");
            hook.SetOptions(MidaTia.ZalviRoResolverSetOptions.TraceSearchedAssemblies, true);
            try
            {
                Assembly found = Assembly.Load("ZrProbe.Renamed, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null");
                Assert.NotNull(found.GetType("ZrProbe.Thing"));
                Assert.Equal("zrprobe.lib.dll", Path.GetFileName(found.Location));
            }
            finally
            {
                hook.UninstallZalviRoResolver();
            }
        }
    }
}
