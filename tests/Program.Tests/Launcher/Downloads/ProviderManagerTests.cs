using Launcher;
using OKIJNOEEPCIIPMDPLMDIGMJFDHLNEECMNDAE;
using Xunit;

namespace Program.Tests.Launcher.Downloads
{
    public class ProviderManagerTests
    {
        [Fact]
        public void RegisteredProviderGetsAnIdAndItsRequestIsQueued()
        {
            var provider = new ProviderManager(this);
            var queued = false;
            provider.InQueue += () => queued = true;

            ALHIPNJPHEJDOFLEOEBHOGLCLKIPLGBMHCOF.KFCPODLOFPAOEKKCOAABJAJBHCCHOIDPMCKF(provider);
            provider.OnRequestReceived(new DownloadRequestModel("/cs.exe", "cs.exe", false, true, NotifyTrayType.OnHiden));

            Assert.False(string.IsNullOrEmpty(provider.Name));
            Assert.True(provider.IsActive);
            Assert.True(queued);
        }
    }
}
