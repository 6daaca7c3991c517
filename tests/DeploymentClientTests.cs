using Client.Business;
using Client.Legacy;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Xunit;

namespace Client.Tests
{
    /// <summary>
    /// Every test starts with version 1.0 of the package on the server and no local copy or tmp
    /// folder.
    /// </summary>
    public class DeploymentClientTests : IDisposable
    {
        private static readonly byte[] Package = Encoding.ASCII.GetBytes("firmware package");

        private readonly TestServer _server = new TestServer();
        private readonly string _fileRoot = Helper.GetFirmwareDir("BRADEDEX_M2");

        public DeploymentClientTests()
        {
            Directory.CreateDirectory(Path.Combine(_server.Root, "bradedex_m2", "1.0"));
            File.WriteAllBytes(Path.Combine(_server.Root, "bradedex_m2", "1.0", "BRADEDEX_M2.zip"), Package);
            // A copy left from an earlier run would make Check_Updates report no update.
            File.Delete(Path.Combine(_fileRoot, "BRADEDEX_M2.zip"));
            // The download folder is made by the download itself.
            if (Directory.Exists(Path.Combine(_fileRoot, "tmp")))
            {
                Directory.Delete(Path.Combine(_fileRoot, "tmp"), true);
            }
        }

        public void Dispose()
        {
            File.Delete(Path.Combine(_fileRoot, "BRADEDEX_M2.zip"));
            _server.Dispose();
        }

        /// <summary>
        /// Writes a deployment.xml with one file entry, version 1.0, whose size and MD5 are those
        /// of Package. The arguments let a test alter the product, file name or location.
        /// </summary>
        private DeploymentClient Client(string product = "bradedex_m2", string name = "BRADEDEX_M2.zip", string location = @"\")
        {
            // Lower-case hex without dashes, 32 characters for the 16-byte hash.
            string md5 = BitConverter.ToString(MD5.Create().ComputeHash(Package)).Replace("-", "").ToLower();
            File.WriteAllText(Path.Combine(_server.Root, "bradedex_m2", "deployment.xml"),
                "<?xml version=\"1.0\"?><DownloadInfo><FileVersion>0.1</FileVersion><ProductName>" + product + "</ProductName>" +
                "<RequiredFiles><Name>" + name + "</Name><Location>" + location + "</Location><Version>1.0</Version>" +
                "<Restart>false</Restart><Size>" + Package.Length + "</Size><Md5>" + md5 + "</Md5></RequiredFiles></DownloadInfo>");
            // The client always asks for bradedex_m2, whatever product is written into the XML.
            return new DeploymentClient("bradedex_m2", _server.Url, Helper.GetProductDir(), _fileRoot);
        }

        [Fact]
        public void UpdateDownloadsAMissingFile()
        {
            DeploymentClient client = Client();
            List<string> events = new List<string>();
            ManualResetEvent complete = new ManualResetEvent(false);
            client.DownloadStateChanged += (sender, e) => events.Add("progress " + e.PercentDone);
            client.UpdateComplete += (sender, e) => { events.Add("complete"); complete.Set(); };

            Assert.Equal(DeploymentClient.returnvalues.UPDATE_AVAILABLE, client.Check_Updates());
            client.UpdateAsync(false);

            // Waits at most 10 s for UpdateComplete.
            Assert.True(complete.WaitOne(10000));
            Assert.Equal(Package, File.ReadAllBytes(Path.Combine(_fileRoot, "BRADEDEX_M2.zip")));
            Assert.Contains("progress 100", events);
            Assert.Equal("complete", events[events.Count - 1]);
            // Once the local file matches, the same check reports nothing to do.
            Assert.Equal(DeploymentClient.returnvalues.NO_UPDATE_AVAILABLE, client.Check_Updates());

            // A self-update installs a file that is not there yet as well.
            File.Delete(Path.Combine(_fileRoot, "BRADEDEX_M2.zip"));
            client.Update(true);
            Assert.Equal(Package, File.ReadAllBytes(Path.Combine(_fileRoot, "BRADEDEX_M2.zip")));
        }

        [Fact]
        public void AServerWithoutDeploymentXmlGivesFileNotFoundAndEndsTheUpdate()
        {
            // No files lie under /missing, so the request for deployment.xml gets a 404.
            DeploymentClient client = new DeploymentClient("bradedex_m2", _server.Url + "/missing", Helper.GetProductDir(), _fileRoot);
            ManualResetEvent complete = new ManualResetEvent(false);
            client.UpdateComplete += (sender, e) => complete.Set();

            Assert.Equal(DeploymentClient.returnvalues.FILE_NOT_FOUND, client.Check_Updates());
            // UpdateComplete must still fire here, or a caller waiting on it would never return.
            client.UpdateAsync(false);
            Assert.True(complete.WaitOne(10000));
        }

        [Fact]
        public void EntriesThatLeaveTheirFolderAreSkipped()
        {
            // A name or location that climbs out of the file root is dropped, which leaves nothing
            // to update.
            Assert.Equal(DeploymentClient.returnvalues.NO_UPDATE_AVAILABLE, Client(name: @"..\BRADEDEX_M2.zip").Check_Updates());
            Assert.Equal(DeploymentClient.returnvalues.NO_UPDATE_AVAILABLE, Client(name: "..").Check_Updates());
            Assert.Equal(DeploymentClient.returnvalues.NO_UPDATE_AVAILABLE, Client(location: @"\..\..\").Check_Updates());
        }

        [Fact]
        public void ADeploymentForAnotherProductIsNoUpdate()
        {
            Assert.Equal(DeploymentClient.returnvalues.NO_UPDATE_AVAILABLE, Client(product: "bradedex_m3").Check_Updates());
        }
    }
}
