/*
 * Checks three entry points of MatchingSample by what they print or leave on disk. Capture swaps
 * Console.Out for a StringWriter around an action, so TestMatchManager and RunMatching are judged
 * by their console text. The first must stop with "Not registered!" after printing the key's
 * expiration date. The second must print the sample names and the pair and group rows. The folder
 * test works in a fresh temporary directory and removes it at the end.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using MatchEngineSample;
using Xunit;

namespace MatchEngineSample.Tests
{
    // One class, so the tests that redirect the console never run side by side.
    public class MatchingSampleTests
    {
        /// <summary>
        /// Runs action with the console redirected and returns what it printed.
        /// </summary>
        private static string Capture(Action action)
        {
            // The old writer is put back in finally, so a failing action doesn't leave the console
            // redirected for later tests.
            TextWriter original = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(original);
            }
            return output.ToString();
        }

        [Fact]
        public void TestMatchManagerStopsAtTheExpiredKey()
        {
            string output = Capture(() =>
            {
                // Assert.Throws passes only for exactly Exception, not a subclass of it.
                Exception error = Assert.Throws<Exception>(() => MatchingSample.TestMatchManager());
                Assert.Equal("Not registered!", error.Message);
            });
            // RegistrationWrapper.ExpirationDate is DateTime.MinValue, formatted here with the
            // current culture.
            Assert.Contains(string.Format("Key expiration date: {0}", DateTime.MinValue), output);
        }

        [Fact]
        public void RunMatchingPairsAndGroupsJohnAndJoan()
        {
            // Scores print with the culture's decimal separator.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            string output = Capture(MatchingSample.RunMatching);
            Assert.Contains("|John                |Smith               |", output);
            Assert.Contains("|Joan                |Smit                |", output);
            // In the pair row, records 0 and 1 of table 0 match with score 0.75.
            Assert.Contains("|0         |0         |0         |1         |0.75      |", output);
            // Both records land in group 1, each with its best score of 0.75.
            Assert.Contains("|1         |0         |0         |0.75      |", output);
            Assert.Contains("|1         |0         |1         |0.75      |", output);
            string folder = Path.Combine(@"D:\API\Data", "TesMatchtEngine");
            // The names are sorted, so the order in which the files are listed doesn't matter.
            Assert.Equal(new[] { "FinalScoresGroups.tsv", "PairsScores.tsv" },
                Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(name => name));
        }

        [Fact]
        public void CreateOrClearFolderCreatesAMissingFolderAndEmptiesAFullOne()
        {
            // A GUID name keeps runs apart.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            MatchingSample.CreateOrClearFolder(path);
            Assert.True(Directory.Exists(path));
            File.WriteAllText(Path.Combine(path, "file.txt"), "x");
            // A nested folder holding a file checks that clearing removes subfolders and their
            // contents too.
            Directory.CreateDirectory(Path.Combine(path, "sub"));
            File.WriteAllText(Path.Combine(path, "sub", "file.txt"), "x");
            MatchingSample.CreateOrClearFolder(path);
            Assert.Empty(Directory.GetFileSystemEntries(path));
            // Directory.Delete without the recursive flag needs an empty folder, so this also
            // rechecks the clearing.
            Directory.Delete(path);
        }
    }
}
