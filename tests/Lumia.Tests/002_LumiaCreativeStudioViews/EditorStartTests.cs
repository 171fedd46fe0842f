using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Host;
using Lumia.CreativeStudio;
using Lumia.CreativeStudio.ViewModel;
using Lumia.CreativeStudio.Views;
using StbImageWriteSharp;
using Lumia.Tests.Hosting;
using Xunit;
using static Lumia.Tests.CreativeStudio.EditorViewModelTests;

namespace Lumia.Tests.CreativeStudio
{
    /// <summary>
    /// The photo editor app started as its Program starts it, on the pictures of a phone folder each
    /// test makes: two JPEGs in the camera roll, WP_2 the newer, and a newer PNG still.
    /// </summary>
    [Collection("UI")]
    public class EditorStartTests : IAsyncLifetime
    {
        private readonly PhoneFolder m_folder = new PhoneFolder();
        private readonly string m_roll;
        private PhoneHost m_host;

        public EditorStartTests()
        {
            m_roll = m_folder.Roll;
            var png = new MemoryStream();
            // The PNG is the newest file, yet the grid lists JPEGs only.
            new ImageWriter().WritePng(new byte[64 * 64 * 3], 64, 64, ColorComponents.RedGreenBlue, png);
            var files = new[] { ("WP_1.jpg", Picture()), ("WP_2.jpg", Picture()), ("WP_3.png", png.ToArray()) };
            for (int i = 0; i < files.Length; i++)
            {
                string path = Path.Combine(m_roll, files[i].Item1);
                File.WriteAllBytes(path, files[i].Item2);
                // Written a minute apart from ten minutes back: WP_1, then WP_2, then the PNG, the
                // newest.
                File.SetLastWriteTime(path, DateTime.Now.AddMinutes(i - 10));
            }
        }

        /// <summary>
        /// Each test makes its own host, because the deep-link tests start at their own address.
        /// </summary>
        public Task InitializeAsync()
        {
            return Task.CompletedTask;
        }

        public async Task DisposeAsync()
        {
            // The host is null where a test never made one, as when the program runs as its own
            // process.
            if (m_host != null)
            {
                await m_host.OnUi(MainViewModel.ReleaseFiltersPipelineAsync);
                m_host.Dispose();
            }
            m_folder.Dispose();
        }

        private static Task<string> Send(string command)
        {
            return HeadlessHost.Submit(command).WaitAsync(Timeout);
        }

        /// <summary>
        /// What the host shows once the editor's viewer draws the picture, and the editor page's
        /// query and the path of the context its view model made.
        /// </summary>
        private async Task<(string Shown, IDictionary<string, string> Query, string Path)> InEditor()
        {
            var deadline = DateTime.UtcNow + Timeout;
            string shown;
            while (!(shown = await Send("show")).Contains("drawing DefaultLayer"))
            {
                Assert.True(DateTime.UtcNow < deadline, shown);
                await Send("wait 20");
            }
            return await m_host.OnUi(() =>
            {
                var page = (ImageEditorPage)App.RootFrame.Content;
                var model = (MainViewModel)typeof(ImageEditorPage).GetProperty("ViewModel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);
                // The view model's context must be the one its factory now holds.
                Assert.Same(model.ContextFactory.CurrentContext, model.Ctx);
                return Task.FromResult((shown, page.NavigationContext.QueryString, model.Ctx.Photo.ImagePath));
            });
        }

        [Fact]
        public async Task TheStartShowsTheMainPageWithTheFoldersJpegsNewestFirst()
        {
            m_host = new PhoneHost(() => new App(), new Uri("/Views/MainPage.xaml", UriKind.Relative));
            string shown = await Send("show");
            Assert.StartsWith("MainPage\n", shown.Replace("\r", ""));
            // Grid thumbnails come at 256 x 192.
            Assert.Contains("LatestPictures/0: Image source=\"256x192\" tag=\"" + Path.Combine(m_roll, "WP_2.jpg") + "\"", shown);
            Assert.Contains("LatestPictures/1: Image source=\"256x192\" tag=\"" + Path.Combine(m_roll, "WP_1.jpg") + "\"", shown);
            Assert.DoesNotContain("LatestPictures/2", shown);
            Assert.DoesNotContain("WP_3.png", shown);
        }

        [Fact]
        public async Task TappingAPictureOfTheGridOpensItInTheEditor()
        {
            m_host = new PhoneHost(() => new App(), new Uri("/Views/MainPage.xaml", UriKind.Relative));
            Assert.StartsWith("tap LatestPictures/1", await Send("tap LatestPictures/1"));
            var editor = await InEditor();
            Assert.StartsWith("ImageEditorPage", editor.Shown);
            Assert.Contains("DrawingSurfaceBackground: DrawingSurfaceBackgroundGrid drawing DefaultLayer 400x300", editor.Shown);
            Assert.Equal(Path.Combine(m_roll, "WP_1.jpg"), editor.Path);
        }

        [Fact]
        public void TheProgramEndsOnQuitWithTheEditorOpen()
        {
            // The built program runs as its own process, reading commands from its standard input.
            var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Lumia.CreativeStudio.dll") + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            using (var program = Process.Start(start))
            {
                // One command per line. The "show" output must hold the editor, and "quit" must
                // end the program.
                program.StandardInput.Write("tap LatestPictures/0\nwait 2000\nshow\nquit\n");
                program.StandardInput.Flush();
                bool ended = program.WaitForExit(15000);
                if (!ended)
                {
                    // Killing the whole tree keeps a program that goes on from outliving the test.
                    program.Kill(true);
                }
                Assert.True(ended, "the program goes on after quit");
                Assert.Contains("\nImageEditorPage", program.StandardOutput.ReadToEnd());
            }
        }

        [Theory]
        [InlineData("/Views/MainPage.xaml?Action=EditPhotoContent&FileId=Camera%20Roll%2FWP_1.jpg", "FileId", "Camera Roll/WP_1.jpg", "PhotoLib")]
        [InlineData("/MainPage.xaml?token=Camera%20Roll%2FWP_1.jpg", "FileId", "Camera Roll/WP_1.jpg", "EditMode")]
        [InlineData("/MainPage.xaml?Action=EditPhotoContent&FileName={0}", "FilePath", "{0}", "EditMode")]
        public async Task ADeepLinkStartOpensItsPictureInTheEditorThroughTheRootFramesMapping(string link, string key, string value, string type)
        {
            string path = Path.Combine(m_roll, "WP_1.jpg");
            // The path is escaped so it survives inside the FileName query.
            m_host = new PhoneHost(() => new App(), new Uri(string.Format(link, Uri.EscapeDataString(path)), UriKind.Relative));
            var editor = await InEditor();
            Assert.StartsWith("ImageEditorPage", editor.Shown);
            // The mapping gives FileId for a library picture and FilePath for a file, with Type
            // telling which: the token link becomes FileId with Type EditMode.
            Assert.Equal(new Dictionary<string, string> { { key, string.Format(value, path) }, { "Type", type } }, editor.Query);
            Assert.Equal(path, editor.Path);
        }
    }
}
