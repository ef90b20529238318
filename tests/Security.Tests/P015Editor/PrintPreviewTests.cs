using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using VelneNo.Editor;
using VelneNo.Syntax.Parsers;
using Xunit;

namespace Security.Tests.P015Editor
{
    // Mono's PrintDocument takes its printers from CUPS, and print preview needs one. The test starts
    // its own cupsd (Debian's cups-daemon, cups-client) on a socket in a temp folder, adds a queue
    // "Preview" (a PPD written here, printing to /dev/null) and points libcups at it (cupsSetServer:
    // libcups keeps the server it found first for the thread, so CUPS_SERVER alone comes too late
    // once another test has made a PrinterSettings).
    [Collection("GDI drawing")]
    public class PrintPreviewTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "cups-" + Guid.NewGuid().ToString("N"));
        readonly Process cupsd;

        [System.Runtime.InteropServices.DllImport("libcups.so.2")]
        static extern void cupsSetServer(string server);

        static void Run(string file, string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardError = true }))
            {
                string error = p.StandardError.ReadToEnd();
                p.WaitForExit();
                Assert.True(p.ExitCode == 0, file + ": " + error);
            }
        }

        public PrintPreviewTests()
        {
            foreach (string sub in new[] { "spool", "cache", "state", "tmp" })
                Directory.CreateDirectory(Path.Combine(dir, sub));
            File.WriteAllText(dir + "/cupsd.conf", "Listen " + dir + "/cups.sock\nWebInterface No\n<Location />\nOrder allow,deny\nAllow all\n</Location>\n");
            File.WriteAllText(dir + "/cups-files.conf", "ServerRoot " + dir + "\nRequestRoot " + dir + "/spool\nCacheDir " + dir + "/cache\nStateDir " + dir +
                "/state\nTempDir " + dir + "/tmp\nErrorLog " + dir + "/error_log\nFileDevice Yes\nSandboxing Relaxed\n");
            var ppd = new StringBuilder("*PPD-Adobe: \"4.3\"\n*FormatVersion: \"4.3\"\n*FileVersion: \"1.0\"\n*LanguageVersion: English\n*LanguageEncoding: ISOLatin1\n");
            ppd.Append("*PCFileName: \"PREVIEW.PPD\"\n*Manufacturer: \"Test\"\n*Product: \"(Preview)\"\n*ModelName: \"Preview\"\n*ShortNickName: \"Preview\"\n*NickName: \"Preview\"\n");
            ppd.Append("*OpenUI *PageSize: PickOne\n*DefaultPageSize: A4\n*PageSize A4/A4: \"<</PageSize[595 842]>>setpagedevice\"\n*CloseUI: *PageSize\n");
            ppd.Append("*DefaultImageableArea: A4\n*ImageableArea A4/A4: \"18 36 577 806\"\n*DefaultPaperDimension: A4\n*PaperDimension A4/A4: \"595 842\"\n");
            File.WriteAllText(dir + "/preview.ppd", ppd.ToString());
            Run("chmod", "-R a+rwX " + dir);
            cupsd = Process.Start(new ProcessStartInfo("cupsd", "-f -c " + dir + "/cupsd.conf -s " + dir + "/cups-files.conf") { UseShellExecute = false });
            for (int i = 0; !File.Exists(dir + "/cups.sock"); i++)
            {
                Assert.True(i < 100, "cupsd did not start");
                Thread.Sleep(100);
            }
            Run("lpadmin", "-h " + dir + "/cups.sock -p Preview -E -v file:/dev/null -P " + dir + "/preview.ppd");
            cupsSetServer(dir + "/cups.sock");
        }

        public void Dispose()
        {
            cupsSetServer(null);
            try { cupsd.Kill(); cupsd.WaitForExit(); } catch { }
            Directory.Delete(dir, true);
        }

        static int Ink(Image page, Rectangle area)
        {
            int ink = 0;
            using (var bitmap = new Bitmap(page))
                for (int y = area.Top; y < area.Bottom; y++)
                    for (int x = area.Left; x < area.Right; x++)
                        if (bitmap.GetPixel(x, y).GetBrightness() < 0.5f)
                            ink++;
            return ink;
        }

        // The editor's print document (as its Print Preview command prepares it) pages the text:
        // 100 lines fill two A4 pages, each starting at the top-left of the margins.
        [Fact]
        public void PreviewsTheTextPageByPage()
        {
            new Form().Dispose();
            using (var form = new Form())
            {
                var editor = new ChartModel { Dock = DockStyle.Fill, Font = new Font("Courier New", 10f) };
                form.Controls.Add(editor);
                editor.SetSyntaxParser(new SqlImageResources());
                var text = new StringBuilder("SELECT e.ename");
                for (int i = 1; i < 100; i++)
                    text.Append("\r\n  , e.col" + i);
                editor.Text = text.ToString();
                form.Show();
                Application.DoEvents();

                var document = (EditorPrintDocument)editor.Printing().Document();
                Assert.Equal("Preview", document.PrinterSettings.PrinterName);
                document.PrepareDocument(editor);
                var preview = new PreviewPrintController();
                document.PrintController = preview;
                document.Print();
                PreviewPageInfo[] pages = preview.GetPreviewPageInfo();
                Assert.Equal(2, pages.Length);
                Rectangle firstLines = new Rectangle(100, 100, 200, 40);
                Assert.True(Ink(pages[0].Image, firstLines) > 50);
                Assert.True(Ink(pages[1].Image, firstLines) > 50);
                // The 40 lines left for page 2 end well above its footer.
                Assert.Equal(0, Ink(pages[1].Image, new Rectangle(100, 760, 600, 240)));

                // One line more than a whole page (60 lines) goes on a page of its own.
                editor.Text = text.ToString(0, text.ToString().IndexOf("\r\n  , e.col61"));
                document.PrepareDocument(editor);
                preview = new PreviewPrintController();
                document.PrintController = preview;
                document.Print();
                pages = preview.GetPreviewPageInfo();
                Assert.Equal(2, pages.Length);
                Assert.True(Ink(pages[1].Image, new Rectangle(100, 100, 200, 20)) > 20);
                Assert.Equal(0, Ink(pages[1].Image, new Rectangle(100, 120, 600, 880)));
            }
        }
    }
}
