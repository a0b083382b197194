using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

namespace sldtoolboxdata.Tests
{
    /// <summary>
    /// toolboxResouceManager reads lang\&lt;language&gt;\trans.xml in the program folder, the folder
    /// of the running executable. Under Mono that is the runtime binary, so a program gets its own
    /// program folder by running from a copy of the runtime binary placed there. Each test does
    /// that in its temp folder and reads the translations in that program.
    /// </summary>
    public class ResourceTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "tbx-" + Guid.NewGuid().ToString("N"));
        private readonly RegistrySettings _settings = new RegistrySettings();

        public ResourceTests()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "lang", "english"));
            File.Copy(ShippedEnglishFile(), Path.Combine(_folder, "lang", "english", "trans.xml"));
            Directory.CreateDirectory(Path.Combine(_folder, "lang", "french"));
            File.WriteAllText(Path.Combine(_folder, "lang", "french", "trans.xml"),
                "<translations><rec><code>Thread Data</code><label>Filetage</label></rec></translations>");
            File.Copy(Process.GetCurrentProcess().MainModule.FileName, Path.Combine(_folder, "host"));
        }

        public void Dispose()
        {
            _settings.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void TheEnglishSettingReadsTheShippedEnglishLabels()
        {
            _settings.Set("General", "Use English language", "1");

            string[] lines = TranslateInProgram("fr-FR", "thread data", "thd_dia", "NO_SUCH_CODE");

            Assert.Equal(new[] { "True", "english", "Thread Data", "Thread Diameter", "NO_SUCH_CODE" }, lines);
        }

        [Fact]
        public void TheCultureChoosesTheLanguageAndAMissingLanguageReadsEnglish()
        {
            _settings.Set("General", "Use English language", "0");

            Assert.Equal(new[] { "True", "french", "Filetage" }, TranslateInProgram("fr-FR", "thread data"));
            Assert.Equal(new[] { "True", "german", "Thread Data" }, TranslateInProgram("de-DE", "thread data"));
        }

        /// <summary>
        /// Runs, in the program whose folder is the test's, a resource manager under the given
        /// culture: InitResource's result, the language and the translation of each code, a line each.
        /// </summary>
        private string[] TranslateInProgram(string culture, params string[] codes)
        {
            string script = "System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(\"" + culture + "\");"
                + "var m = new sldtoolboxdata.toolboxResouceManager();"
                + "System.Console.WriteLine(m.InitResource()); System.Console.WriteLine(m.CurrentLang);";
            foreach (string code in codes)
            {
                script += "System.Console.WriteLine(m.ApiStringTranslator.TranslateString(\"" + code + "\"));";
            }
            string shell = Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "csharp.exe");
            ProcessStartInfo start = new ProcessStartInfo(Path.Combine(_folder, "host"),
                "'" + shell + "' '-r:" + typeof(toolboxResouceManager).Assembly.Location + "' -e '" + script + "'");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process program = Process.Start(start))
            {
                string output = program.StandardOutput.ReadToEnd();
                program.WaitForExit();
                return output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        private static string ShippedEnglishFile([CallerFilePath] string thisFile = "")
        {
            return Path.Combine(Path.GetDirectoryName(thisFile), "..", "..", "data", "lang", "english", "trans.xml");
        }
    }
}
