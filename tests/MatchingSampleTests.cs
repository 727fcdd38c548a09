using System;
using System.IO;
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
                Exception error = Assert.Throws<Exception>(() => MatchingSample.TestMatchManager());
                Assert.Equal("Not registered!", error.Message);
            });
            Assert.Contains(string.Format("Key expiration date: {0}", DateTime.MinValue), output);
        }
    }
}
