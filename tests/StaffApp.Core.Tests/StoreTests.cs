/*
 * Exercises the file-backed store. Each save leaves one version file, and a newer file that fails
 * its integrity check is skipped and moved to a corrupt folder. The factory's cached store hands
 * out copies while writing through to disk. Each test points HOME at a fresh temporary folder in
 * its constructor and restores and deletes it in Dispose, because the store takes its folder from
 * there.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using StaffApp.Core;
using StaffApp.Core.Store;
using StaffApp.Core.Store.FileSystem;
using Unity;
using Xunit;

// The stores write to the home folder, which the store tests point at a folder of their own.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StaffApp.Core.Tests
{
    public class StoreTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own empty home folder.
        /// </summary>
        private readonly string _home = Directory.CreateTempSubdirectory("core-store").FullName;
        private readonly string _oldHome = Environment.GetEnvironmentVariable("HOME");
        private readonly string _files;

        public StoreTests()
        {
            // The app's files (SpecialFolder.Personal) are the home's Documents folder.
            Environment.SetEnvironmentVariable("HOME", _home);
            _files = Directory.CreateDirectory(Path.Combine(_home, "Documents")).FullName;
        }

        public void Dispose()
        {
            // HOME is restored first, then the folder is deleted recursively, including subfolders
            // such as corrupt.
            Environment.SetEnvironmentVariable("HOME", _oldHome);
            Directory.Delete(_home, true);
        }

        /// <summary>
        /// A new store per call, so a second store's Load has to read what the first one wrote to
        /// disk.
        /// </summary>
        private static SafeStore<ConfigurationRules> NewStore() => new SafeStore<ConfigurationRules>(new SafeFileSystem(new StoreFileHandler(), new FileIntegrityHelper()));

        [Fact]
        public async Task Save_KeepsOnlyTheNewestVersion_AndLoadReadsIt()
        {
            var store = NewStore();
            // With no file saved yet, Load returns a default ConfigurationRules rather than
            // failing.
            Assert.False((await store.Load()).IsSubContractor);

            await store.SaveChanges(new ConfigurationRules { GpsLocalizationToleranceRadius = 1 });
            // The pause keeps the second version's timestamp apart from the first one's.
            await Task.Delay(5);
            await store.SaveChanges(new ConfigurationRules { GpsLocalizationToleranceRadius = 2.5, IsSubContractor = true });

            var loaded = await NewStore().Load();
            Assert.Equal(2.5, loaded.GpsLocalizationToleranceRadius);
            Assert.True(loaded.IsSubContractor);
            Assert.Single(Directory.GetFiles(_files), f => Path.GetFileName(f).StartsWith(nameof(ConfigurationRules)));
        }

        [Fact]
        public async Task Load_SkipsANewerVersionThatFailsItsIntegrityCheck_AndMovesItToCorrupt()
        {
            var store = NewStore();
            await store.SaveChanges(new ConfigurationRules { GpsLocalizationToleranceRadius = 3 });
            var good = Path.GetFileName(Directory.GetFiles(_files).Single());
            // Builds a name one minute newer than the good file, in the same millisecond UTC
            // format, reusing the part after the good name's underscore. Its content differs from
            // the saved one, so its integrity check fails.
            var tampered = $"{nameof(ConfigurationRules)}{DateTime.UtcNow.AddMinutes(1):yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'}_{good.Split('_')[1]}";
            File.WriteAllText(Path.Combine(_files, tampered), "{\"GpsLocalizationToleranceRadius\": 9}");

            Assert.Equal(3, (await store.Load()).GpsLocalizationToleranceRadius);
            Assert.True(File.Exists(Path.Combine(_files, "corrupt", tampered)));
            // GetFiles lists only the top folder, so the moved file is not counted here.
            Assert.Equal(new[] { good }, Directory.GetFiles(_files).Select(Path.GetFileName));
        }

        [Fact]
        public async Task StorageFactory_CachedStoreHandsOutCopies_AndWritesThrough()
        {
            UnityConfig.Initialize();
            var factory = UnityConfig.Container.Resolve<IStorageFactory>();
            var cached = factory.GetItemStore<AppState>(true);
            Assert.IsType<CachedItemStore<AppState>>(cached);

            var state = await cached.Load();
            state.LastKnownLoginState.Username = "anna";
            await cached.SaveChanges(state);
            (await cached.Load()).LastKnownLoginState.Username = "changed in a copy";

            Assert.Equal("anna", (await cached.Load()).LastKnownLoginState.Username);
            // A store from the factory without the flag reads the value from disk, which shows
            // that the cached save wrote through.
            Assert.Equal("anna", (await factory.GetItemStore<AppState>().Load()).LastKnownLoginState.Username);
        }
    }
}
