/*
 * Builds a temporary install folder with an html tree two folders deep, runs
 * InstallAdditionalFiles.exe under mono with the install folder and an empty target folder as its
 * two arguments, then reads the target back. Files directly in html and in its first-level
 * subfolders must arrive in the target. The second-level folder must not be created there.
 */
using System.Diagnostics;
using System.IO;
using NUnit.Framework;

namespace Tests
{
    public class InstallAdditionalFilesTest
    {
        [Test]
        public void CopiesHtmlAndOneLevelOfSubfolders()
        {
            string root = Path.Combine(Path.GetTempPath(), "iaf" + Path.GetRandomFileName());
            string html = Path.Combine(root, "install", "html");
            Directory.CreateDirectory(Path.Combine(html, "sub", "deeper"));
            File.WriteAllText(Path.Combine(html, "Help_en.htm"), "help");
            File.WriteAllText(Path.Combine(html, "sub", "a.png"), "a");
            File.WriteAllText(Path.Combine(html, "sub", "deeper", "b.png"), "b");
            string target = Path.Combine(root, "target");
            Directory.CreateDirectory(target);

            string exe = Path.Combine(TestContext.CurrentContext.TestDirectory, "InstallAdditionalFiles.exe");
            // Each path is wrapped in double quotes so a temp path containing spaces stays one
            // argument. The 60000 ms limit on WaitForExit makes a hung tool fail the test instead
            // of blocking it.
            using (Process p = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" \"" + Path.Combine(root, "install") + "\" \"" + target + "\"") { UseShellExecute = false }))
                Assert.That(p.WaitForExit(60000), Is.True);

            Assert.That(File.ReadAllText(Path.Combine(target, "Help_en.htm")), Is.EqualTo("help"));
            Assert.That(File.ReadAllText(Path.Combine(target, "sub", "a.png")), Is.EqualTo("a"));
            Assert.That(Directory.Exists(Path.Combine(target, "sub", "deeper")), Is.False);
        }
    }
}
