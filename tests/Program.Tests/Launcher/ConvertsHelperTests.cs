/*
 * Under invariant culture, FormatBytes renders 2^40 bytes as "1.0 Tbyte", while -1536 bytes with
 * one decimal and the true flag gives "-1.5 KB" (−1536 / 1024 = −1.5).
 */
using System.Globalization;
using Launcher.Helper;
using Xunit;

namespace Program.Tests.Launcher
{
    public class ConvertsHelperTests
    {
        [Fact]
        public void FormatBytes_TerabyteAndNegativeSizes_GetTheirUnitInTheAskedSuffixStyle()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Assert.Equal("1.0 Tbyte", ConvertsHelper.FormatBytes(1L << 40));
            Assert.Equal("-1.5 KB", ConvertsHelper.FormatBytes(-1536, 1, true));
        }
    }
}
