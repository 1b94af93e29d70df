using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using aliyServerApi;
using iotxashttp2netsdk.iot.message;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The window's jobs, through Form1 as Program creates it and its own controls, against stubs/iot-platform.
    /// </summary>
    public class WindowTests : IClassFixture<PlatformStandIn>, IDisposable
    {
        private const string AccessKey = "LTAIdemoAccessKey";
        /// <summary>
        /// Publishing with a different secret prints SignatureDoesNotMatch instead, as the publish
        /// test checks.
        /// </summary>
        private const string AccessSecret = "demoAccessSecret";
        private const string Topic = "/a1demoProduct/demoDevice/user/down";

        private readonly PlatformStandIn platform;
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly string startFolder = Directory.GetCurrentDirectory();
        /// <summary>
        /// The console and the working directory are process-wide, which is why the assembly turns
        /// off test parallelization.
        /// </summary>
        private readonly TextWriter startOut = Console.Out;
        private readonly StringWriter console = new StringWriter();

        public WindowTests(PlatformStandIn platform)
        {
            this.platform = platform;
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
            Console.SetOut(console);
        }

        public void Dispose()
        {
            Console.SetOut(startOut);
            Directory.SetCurrentDirectory(startFolder);
            // Deletes recursively, and only after the working directory has been moved back out of
            // the folder.
            Directory.Delete(folder, true);
        }

        [Fact]
        public void StartFillsTheFieldsFromTheConfigSavedByPublish()
        {
            // The first window publishes with filled fields and is disposed; the second is opened
            // unfilled, so its fields show only what Form1 loads for itself.
            using (Form1 first = OpenWindow(AccessSecret))
            {
                Get<Button>(first, "btnPublish").PerformClick();
            }
            using (Form1 second = OpenWindow(null))
            {
                Assert.Equal(AccessKey, Get<TextBox>(second, "tbAccessKey").Text);
                Assert.Equal(AccessSecret, Get<TextBox>(second, "tbAccessSecret").Text);
                Assert.Equal(".localhost:" + platform.TlsPort, Get<TextBox>(second, "tbDomain").Text);
                Assert.Equal("demoDevice", Get<TextBox>(second, "tbDeviceName").Text);
            }
        }

        [Fact]
        public void ChoosingATemplateFillsThePublishBox()
        {
            using (Form1 form = OpenWindow(AccessSecret))
            {
                Get<ComboBox>(form, "cbCmd").SelectedIndex = 1;
                Assert.Equal("{\"cmdId\":91,\"execmd\":\"reboot\"}", Get<TextBox>(form, "tbMsgPublish").Text);
            }
        }

        [Fact]
        public void PublishDeliversThePublishBoxOrPrintsTheErrorCode()
        {
            using (Form1 form = OpenWindow(AccessSecret))
            {
                Get<ComboBox>(form, "cbCmd").SelectedIndex = 0;
                Get<Button>(form, "btnPublish").PerformClick();
                Assert.True(platform.WaitForLine("pub " + Topic + " {\"cmdId\":91,\"execmd\":\"wtbl_gostatus text\"}"));
                Assert.Contains("publish message result: True", console.ToString());
            }
            using (Form1 form = OpenWindow("wrongSecret"))
            {
                int published = platform.Lines().FindAll(l => l.StartsWith("pub ")).Count;
                Get<TextBox>(form, "tbMsgPublish").Text = "{\"cmdId\":89}";
                Get<Button>(form, "btnPublish").PerformClick();
                Assert.Contains("SignatureDoesNotMatch", console.ToString());
                Assert.Equal(published, platform.Lines().FindAll(l => l.StartsWith("pub ")).Count);
            }
        }

        [Fact]
        public void SubscribeShowsWhatIsPublishedInTheReceiveBox()
        {
            using (Form1 form = OpenWindow(AccessSecret))
            {
                try
                {
                    // Waits for the sign-in line before publishing, so the message is not sent
                    // before the subscription exists.
                    Get<Button>(form, "btnReceive").PerformClick();
                    Assert.True(platform.WaitForLine("signin allowed aliyunak " + AccessKey));
                    Get<ComboBox>(form, "cbCmd").SelectedIndex = 14;
                    Get<Button>(form, "btnPublish").PerformClick();
                    TextBox received = Get<TextBox>(form, "tbMsgRecieve");
                    // Pumps messages so the form can update the box on this thread; the box text
                    // becomes the failure message on timeout.
                    Assert.True(PlatformStandIn.WaitFor(() => received.Text.Contains("payload:"), 5000, Application.DoEvents), received.Text);
                    // The whole box must equal this one CRLF-terminated entry, so nothing else was
                    // received.
                    Assert.Equal("topic:" + Topic + "\r\npayload:{\"cmdId\":89}\r\n", received.Text);
                }
                finally
                {
                    // Runs in finally, so it happens whether or not the assertions pass.
                    new MessageClient().DoDisconnection();
                }
            }
        }

        [Fact]
        public void SubscribeWithAnEmptyKeyStopsWithArgumentException()
        {
            using (Form1 form = OpenWindow(AccessSecret))
            {
                Get<TextBox>(form, "tbAccessKey").Text = "";
                // The exception escapes from PerformClick to the test.
                Assert.Throws<ArgumentException>(() => Get<Button>(form, "btnReceive").PerformClick());
            }
        }

        /// <summary>
        /// A new window; with a secret, its fields are filled with the stand-in's account.
        /// </summary>
        private Form1 OpenWindow(string secret)
        {
            Form1 form = new Form1();
            // Show raises Load, and DoEvents handles pending messages, so whatever the form fills
            // while loading is in place before the fields below overwrite it.
            form.Show();
            Application.DoEvents();
            // With no secret the fields keep what the form loaded.
            if (secret != null)
            {
                Get<TextBox>(form, "tbAccessKey").Text = AccessKey;
                Get<TextBox>(form, "tbAccessSecret").Text = secret;
                Get<TextBox>(form, "tbRegionId").Text = "cn-shanghai";
                Get<TextBox>(form, "tbUid").Text = "demo";
                // tbUid, tbRegionId and tbDomain hold the same pieces that make up
                // PlatformStandIn.Url.
                Get<TextBox>(form, "tbDomain").Text = ".localhost:" + platform.TlsPort;
                Get<TextBox>(form, "tbProductKey").Text = "a1demoProduct";
                Get<TextBox>(form, "tbDeviceName").Text = "demoDevice";
            }
            return form;
        }

        private static T Get<T>(Form1 form, string name)
        {
            // A wrong name makes GetField return null and this throws NullReferenceException; a
            // wrong T throws InvalidCastException.
            return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(form);
        }
    }
}
