/*
 * Tests StyleProp's per-CNC environment store and its translations without WPF. The static
 * constructor writes a two-language UsLanguages.lang into Languages under the test base directory
 * before Locale is used. One test stores values per CNC index and saves them, then reads them
 * through a fresh UsEnvironment instance. The other switches Language on CNC 0 and reads texts
 * from Locale.Instance, restoring "eng" in finally. Both tests work on the shared
 * UsStyles.Instance environment.
 */
using System;
using System.IO;
using StyleProp;
using Xunit;

namespace IsoUs.Tests
{
    /// <summary>
    /// StyleProp without WPF: the per-CNC environment store (UsEnvironment.xml) and the translations (Languages\UsLanguages.lang).
    /// </summary>
    public class StylePropTests
    {
        /// <summary>
        /// A static constructor runs before the first instance of this class is created, so the
        /// file exists before any test here.
        /// </summary>
        static StylePropTests()
        {
            //Language file in UsUpdate's format, written before Locale is first used
            string _Dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages");
            Directory.CreateDirectory(_Dir);
            // @_INFO has only an eng entry, so the Italian lookup exercises the English fallback.
            File.WriteAllText(Path.Combine(_Dir, "UsLanguages.lang"),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
                "<Definitions>\n" +
                "  <Languages><Language Id=\"eng\" Image=\"\" /><Language Id=\"ita\" Image=\"\" /></Languages>\n" +
                "  <Strings>\n" +
                "    <String Text=\"@_EXIT\"><eng>Exit</eng><ita>Esci</ita></String>\n" +
                "    <String Text=\"@_INFO\"><eng>Information</eng></String>\n" +
                "  </Strings>\n" +
                "</Definitions>\n");
        }

        [Fact]
        public void EnvironmentValuesPerCncSurviveSaveAndNewInstance()
        {
            UsEnvironment _Env = UsStyles.Instance.MyUsEnvironment;
            _Env.SetValue("TestKey", "ValueCnc0", 0);
            _Env.SetValue("TestKey", "ValueCnc1", 1);
            // Set without a CNC index; the "&" and "<" check that the saved XML escapes them and
            // reads them back intact.
            _Env.SetValue("TestOnly0", "A & <B>");
            _Env.SaveUsEnvironment();

            // A new instance proves the values came back through SaveUsEnvironment rather than
            // from the shared object in memory.
            UsEnvironment _Reloaded = new UsEnvironment();
            Assert.Equal("ValueCnc0", _Reloaded.GetValue("TestKey", "none", 0));
            Assert.Equal("ValueCnc1", _Reloaded.GetValue("TestKey", "none", 1));
            Assert.Equal("A & <B>", _Reloaded.GetValue("TestOnly0", "none"));
            // The value set without an index is not visible under CNC 1, so the default "none"
            // comes back.
            Assert.Equal("none", _Reloaded.GetValue("TestOnly0", "none", 1));
            Assert.Equal("UsGreen.xaml", _Reloaded.GetValue("MissingKey", "UsGreen.xaml", 2));
        }

        [Fact]
        public void LocaleGivesTextInChosenLanguage()
        {
            UsEnvironment _Env = UsStyles.Instance.MyUsEnvironment;
            try
            {
                _Env.SetValue("Language", "ita", 0);
                Assert.Equal("Esci", Locale.Instance["@_EXIT"]);
                Assert.Equal("Information", Locale.Instance["@_INFO"]);   //no Italian text: English
                // A key with no entry yields its text after "@_", here "NOT TRANSLATED".
                Assert.Equal("NOT TRANSLATED", Locale.Instance["@_NOT TRANSLATED"]);

                // Uppercase "ENG" still yields the English text.
                _Env.SetValue("Language", "ENG", 0);
                Assert.Equal("Exit", Locale.Instance["@_EXIT"]);
            }
            finally
            {
                // Restores English so later tests using Locale see the same language.
                _Env.SetValue("Language", "eng", 0);
            }
        }
    }
}
