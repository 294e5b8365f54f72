/*
 * Runs the upgrade handler's download, unpacking and folder-scanning methods against the local
 * upgrade server stub, with the install folder and licence key set to temporary values in the
 * registry. The constructor saves the earlier values, points Install_Directory at a fresh temp
 * folder, blanks the licence key, starts the stub and adds a proxy manager and a software info
 * manager to the shared managers pool. Dispose puts the saved values back and deletes the temp
 * tree. Each test builds its own Due_UpgradeHandler with no arguments, so it relies on that state.
 * Sharing the "Upgrade" collection keeps xunit from running these tests in parallel with the
 * workflow tests.
 */
using System;
using System.IO;
using System.Linq;
using Due.ApplicationInfo;
using Due.BootStrapper;
using Due.Sys;
using Due.UpgradeServer.Proxy;
using Due.Utils;
using Stubs.UpgradeServer;
using Xunit;

namespace DueApplicationInstaller.Tests.Upgrade
{
    /// <summary>
    /// The upgrade handler and its services against the upgrade server stand-in on 127.0.0.1, with the product
    /// "installed" (NSIS Install_Directory) in a temp folder.
    /// </summary>
    [Collection("Upgrade")]
    public class UpgradeTests : IDisposable
    {
        /// <summary>
        /// xunit makes a new instance for each test, so each test gets its own tree; the GUID in
        /// "N" format is 32 hex digits with no hyphens.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "due-upgrade-" + Guid.NewGuid().ToString("N"));
        private readonly string _installDir;
        /// <summary>
        /// Field initializers run before the constructor body, so these read the values before the
        /// constructor overwrites them; Dispose restores a missing value (null) as an empty string.
        /// </summary>
        private readonly string _previousInstallDir = Due_SettingsUtils.GetNSISValueFromRegistry("DUE", "Install_Directory");
        private readonly string _previousLicense = Due_SettingsUtils.GetConfigurationValueFromRegistry("DUE", "LicenseKey");
        private readonly UpgradeServerStub _stub;
        private readonly AutoDiscoveringSoftwareInfoManager _info;

        public UpgradeTests()
        {
            // The handler's upgrade folder is this path plus "_Upgrades", a sibling of the install
            // folder, as the downloaded-updates test builds it.
            _installDir = Directory.CreateDirectory(Path.Combine(_root, "selvario", "DUE")).FullName;
            SetInstallDirectory(_installDir);
            // A blank key leaves no licensed customer, which is what the Discover test relies on.
            Due_SettingsUtils.SetConfigurationValueFromRegistry("DUE", "LicenseKey", "");

            // Files the tests write under _root/server are what the stub serves.
            _stub = StandInFiles.StartUpgradeServer(Path.Combine(_root, "server"));

            Due_ManagersPool.AddManager(new Due_UpgradeServerProxyManager { UpgradeServerUrl = _stub.BaseUrl + "UpgradeServer/", RepositoryUrl = _stub.BaseUrl + "Repository/" });
            _info = new AutoDiscoveringSoftwareInfoManager { WorkFolderPath = Path.Combine(_root, "work") };
            Due_ManagersPool.AddManager(_info);
        }

        public void Dispose()
        {
            // The stub is stopped before the folder it serves from is deleted.
            _stub.Dispose();
            SetInstallDirectory(_previousInstallDir ?? "");
            Due_SettingsUtils.SetConfigurationValueFromRegistry("DUE", "LicenseKey", _previousLicense ?? "");
            Directory.Delete(_root, true);
        }

        private static void SetInstallDirectory(string folder)
        {
            Due_SettingsUtils.SetConfigurationValueFromRegistry(@"DUE\NSIS", "Install_Directory", folder);
        }

        /// <summary>
        /// Writes a file the stub will serve, creating missing folders; the content defaults to
        /// "x".
        /// </summary>
        private string ServerFile(string relativePath, string content = "x")
        {
            return StandInFiles.WriteFile(Path.Combine(_root, "server", relativePath), content);
        }

        [Fact]
        public void SideTools_AlreadyDownloadedOrNotListed()
        {
            // Version 18 has a package and version 19 only an empty folder.
            StandInFiles.Zip(Path.Combine(_root, "server/Repository/FE/18/FatturaElettronica18_v1.2.zip"), "fe.dll");
            Directory.CreateDirectory(Path.Combine(_root, "server/Repository/FE/19"));
            var handler = new Due_UpgradeHandler();

            handler.DownloadFEFiles(null, "18", null);
            // Once version 18 is downloaded, asking for it again throws instead of downloading it
            // twice.
            Assert.Throws<PackageAlreadyDownloadedException>(() => handler.DownloadFEFiles(null, "18", null));
            // With nothing to fetch for version 19, the call returns null rather than throwing.
            Assert.Null(handler.DownloadFEFiles(null, "19", null));
        }

        [Fact]
        public void Discover_RefusedForTheLicence()
        {
            Assert.False(_info.IsLicensed());
            // The blank licence key makes IsLicensed false, and Discover refuses with an
            // InvalidOperationException.
            var ex = Assert.Throws<InvalidOperationException>(() => new Due_UpgradeHandler().Discover());
            Assert.StartsWith("Licensed customer not found using -License Key = ", ex.Message);
        }

        [Fact]
        public void ManualUpdatePackage_WithoutReadMe_IsRefused()
        {
            var handler = new Due_UpgradeHandler { UpdateSource = Due_UpgradeHandler.UpdateSources.LocalPackage };
            // The zip holds only setup.update and no ReadMe.txt, the entry StandInFiles.Zip fills
            // with the version text; the copy succeeds and only the validity check throws.
            handler.CopyManualUpdatePackageToTempFile(StandInFiles.Zip(Path.Combine(_root, "manual.zip"), "setup.update"));
            Assert.Throws<InvalidOperationException>(() => handler.AnalyzeManualProductUpdatePackageValidity());
        }

        [Fact]
        public void DownloadedUpdates_LastVersionFolderAndItsScripts_SkippingOtherFolders()
        {
            string upgrades = _installDir + "_Upgrades";
            Directory.CreateDirectory(Path.Combine(upgrades, "vecchi"));
            Directory.CreateDirectory(Path.Combine(upgrades, "18.0.0.1"));
            Directory.CreateDirectory(Path.Combine(upgrades, "18.10.0.1", "update", "scripts"));
            File.WriteAllText(Path.Combine(upgrades, "18.10.0.1", "update", "scripts", "B_POS_1.sql"), "x");
            File.WriteAllText(Path.Combine(upgrades, "18.10.0.1", "update", "setup.exe"), "x");
            var handler = new Due_UpgradeHandler();

            Assert.Equal("18.10.0.1", handler.GetActualUpdateVersion());
            Assert.EndsWith("setup.exe", handler.GetActualUpdateInstallerPath());
            Assert.True(handler.ExistsSpecificVersionUpdateFolder("18.0.0.1"));
            // For the POS database type only B_POS_1.sql is returned from that version's scripts
            // folder.
            Assert.Equal(new[] { "B_POS_1.sql" }, handler.GetDbUpdateScriptsForSpecificSoftwareVersion("18.10.0.1", Due_UpgradeHandler.DbType.POS).Select(f => f.Name));

            Directory.Delete(Path.Combine(upgrades, "18.0.0.1"));
            Directory.Delete(Path.Combine(upgrades, "18.10.0.1"), true);
            Assert.Equal("", handler.GetActualUpdateVersion()); // "vecchi" alone, so it comes first
            Directory.Delete(upgrades, true);
            // With no _Upgrades folder at all the result is still an empty string, not an
            // exception.
            Assert.Equal("", handler.GetActualUpdateVersion());
        }

        [Fact]
        public void Lookups_PrerequisitesNotDownloadedTwice_FullSetupDownloadedAndUnpacked_ServiceVersion()
        {
            StandInFiles.Zip(Path.Combine(_root, "server/Lookup/Prerequisites/prerequisiti.zip"), "vcredist.exe");
            StandInFiles.Zip(Path.Combine(_root, "server/Lookup/ProductFullSetup/3/selvario.zip"), "install.exe");
            ServerFile("Lookup/ServiceVersion.txt", "7");
            var handler = new Due_UpgradeHandler();

            // The first call downloads the prerequisites; the second throws because they are
            // already there.
            handler.DownloadPrerequisites(null);
            Assert.Throws<PackageAlreadyDownloadedException>(() => handler.DownloadPrerequisites(null));
            // Downloads the full setup for number 3 for the named reseller; DecompressDueSetup
            // then unpacks it into ProductFullSetupDecompressedFolder.
            handler.DownloadProductFullSetup(3, "rivenditore", null);
            handler.DecompressDueSetup();
            Assert.True(File.Exists(Path.Combine(handler.ProductFullSetupDecompressedFolder, "install.exe")));
            // The version comes from ServiceVersion.txt, whose text "7" is read as the number 7.
            Assert.Equal(7, handler.GetWebServiceVersion());
        }

        [Fact]
        public void LocalPrerequisitesPackage_TakenAndUnpacked()
        {
            var handler = new Due_UpgradeHandler();
            // The package comes from a local zip, with no server involved, and is unpacked into
            // PrerequisitesDecompressedFolder.
            handler.PrepareLocalPrerequisitesSetupPackage(StandInFiles.Zip(Path.Combine(_root, "local", "prerequisiti.zip"), "vcredist.exe"));
            handler.DecompressPrerequisites();
            Assert.True(File.Exists(Path.Combine(handler.PrerequisitesDecompressedFolder, "vcredist.exe")));
        }
    }
}
