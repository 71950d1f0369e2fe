using System;
using Launcher.Models;
using Launcher.SignalR;
using Newtonsoft.Json;
using Xunit;

namespace Program.Tests.Launcher
{
    public class ContentModelsTests
    {
        [Fact]
        public void PushedBooksBecomeBookEntities()
        {
            var books = JsonParser.ParseBooks("[{\"id\":7,\"url\":\"https://b.example/1\",\"image\":\"https://b.example/1.png\",\"name\":\"Tape\",\"description\":\"Reading\",\"culture\":\"en\",\"access\":true}]");

            var book = Assert.Single(books);
            Assert.Equal(7, book.Id);
            Assert.Equal("Tape", book.Header);
            Assert.Equal("https://b.example/1", book.NavigateUrl);
            Assert.Equal("https://b.example/1.png", book.CoverUriSource);
        }

        [Fact]
        public void MigrationVersionsReadDottedVersions()
        {
            var v = JsonConvert.DeserializeObject<MigrationVersions>("{\"MinimalVersion\":\"1.2.3\",\"MaximalVersion\":\"2.0.0\",\"DotNetVersion\":\"4.8.0\",\"AvailableMigration\":true}");

            Assert.Equal(new Version(1, 2, 3), v.MinimalVersion);
            Assert.Equal(new Version(4, 8, 0), v.DotNetVersion);
            Assert.True(v.AvailableMigration);
        }
    }
}
