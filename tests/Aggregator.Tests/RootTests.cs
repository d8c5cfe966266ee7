/*
 * Checks that InitRoot appends the Modules subfolder of the program's assembly folder to PATH,
 * joined by the platform's path separator. It runs with an empty product.config beside that
 * assembly. The config file and the original PATH are put back afterwards.
 */
using System;
using System.IO;
using PosAggregator;
using Xunit;

namespace Aggregator.Tests
{
    public class RootTests
    {
        [Fact]
        public void InitRoot_AddsModulesToThePathWithThePlatformSeparator()
        {
            string dir = Path.GetDirectoryName(typeof(PosAggregatorClient).Assembly.Location);
            string config = Path.Combine(dir, "product.config");
            string path = Environment.GetEnvironmentVariable("PATH");
            File.WriteAllText(config, "");
            try
            {
                typeof(PosAggregatorClient).Assembly.GetType("DRAREREX.AppSetting.IntellectRoot", true).GetMethod("InitRoot").Invoke(null, null);

                Assert.Equal(path + Path.PathSeparator + Path.Combine(dir, "Modules"), Environment.GetEnvironmentVariable("PATH"));
            }
            finally
            {
                File.Delete(config);
                // PATH belongs to the whole process, so it is restored for the other tests that
                // run in it.
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }
    }
}
