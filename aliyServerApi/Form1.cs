/*
 * Provides a WinForms window that publishes text to a device topic through the Aliyun IoT Pub API
 * and subscribes to server-side messages through the IoT HTTP/2 SDK. The constructor builds every
 * control in code and then fills the credential boxes from the saved configuration. The publish
 * and subscribe clicks both run DoUpdateKey first. That call copies the boxes into fields and
 * saves them, so the fields are current only after it. Incoming messages reach Consume through
 * IHttp2MessageCallback and are appended to the receive box, and closing the form disconnects the
 * subscription client.
 */
using iotxashttp2netsdk.iot.auth.common;
using iotxashttp2netsdk.iot.callback;
using iotxashttp2netsdk.iot.message;
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Aliyun.Acs.Core;
using Aliyun.Acs.Core.Exceptions;
using Aliyun.Acs.Core.Profile;
using Aliyun.Acs.Iot.Model.V20170420;

namespace aliyServerApi
{
    public class Form1 : Form, IHttp2MessageCallback
    {
        /// <summary>
        /// Working copies of the settings, refreshed only by DoUpdateKey. regionEndpoint is built
        /// there rather than read from its hidden text box.
        /// </summary>
        private String accessKey;
        private String accessSecret;
        private String regionId;
        private String uid;
        private String domain;
        private String regionEndpoint;
        // Product Key
        private String productKey;
        // DeviceName
        private String deviceName;

        private Label lbAccessKey;
        private Label lbAccessSecret;
        private Label lbRegionId;
        private Label lbUid;
        private Label lbDomain;
        private Label lbRegionEndpoint;
        private Label lbCompany;
        private Label lbProductKey;
        private Label lbDeviceName;
        private TextBox tbAccessKey;
        private TextBox tbAccessSecret;
        private TextBox tbRegionId;
        private TextBox tbUid;
        private TextBox tbDomain;
        private TextBox tbRegionEndpoint;
        private TextBox tbProductKey;
        private TextBox tbDeviceName;
        private Button btnReceive;
        private Button btnPublish;
        private ComboBox cbCmd;
        /// <summary>
        /// These are static, so every Form1 instance shares the same two boxes. Consume and
        /// cbCmd_SelectedIndexChanged reach them through these fields.
        /// </summary>
        private static TextBox tbMsgRecieve;
        private static TextBox tbMsgPublish;
        private Thread threadReceive;
        /// <summary>
        /// Stays null until the first subscribe click, which is why Form1_FormClosing checks it
        /// before disconnecting.
        /// </summary>
        private IMessageClient messageClient;
        private static bool flag;
        /// <summary>
        /// Holds the loaded settings. DoUpdateKey overwrites this same instance and saves it.
        /// </summary>
        private aliyServerApi.model.ModelConfigInfo confObj = null;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Lays out the form in code by chaining each control's position to the one above it. It
        /// then replaces the starting texts with the saved settings.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            flag = true;

            // Pixel gap between rows (vgap) and between a label and its box (hgap).
            int vgap = 10;
            int hgap = 10;

            lbAccessKey = new Label();
            lbAccessKey.Size = new Size(135,20);
            lbAccessKey.Location = new Point(50, 20);
            lbAccessKey.Text = "accessKey:";
            lbAccessKey.TextAlign = ContentAlignment.MiddleRight;
            Controls.Add(lbAccessKey);

            tbAccessKey = new TextBox();
            tbAccessKey.Size = new Size(220, 20);
            tbAccessKey.Location = new Point(lbAccessKey.Right + hgap, lbAccessKey.Top);
            // These starting texts are overwritten at the end of the constructor by the saved
            // values, or by empty strings when no config loads.
            tbAccessKey.Text = "YOUR_ACCESS_KEY_ID";
            Controls.Add(tbAccessKey);

            lbAccessSecret = new Label();
            lbAccessSecret.Size = lbAccessKey.Size;
            lbAccessSecret.Location = new Point(lbAccessKey.Left, lbAccessKey.Bottom + vgap);
            lbAccessSecret.Text = "accessSecret:";
            lbAccessSecret.TextAlign = ContentAlignment.MiddleRight;
            Controls.Add(lbAccessSecret);

            tbAccessSecret = new TextBox();
            tbAccessSecret.Size = tbAccessKey.Size;
            tbAccessSecret.Location = new Point(lbAccessSecret.Right + hgap, lbAccessSecret.Top);
            tbAccessSecret.Text = "YOUR_ACCESS_KEY_SECRET";
            Controls.Add(tbAccessSecret);

            lbRegionId = new Label();
            lbRegionId.Size = lbAccessKey.Size;
            lbRegionId.Location = new Point(lbAccessSecret.Left, lbAccessSecret.Bottom + vgap);
            lbRegionId.Text = "regionId:";
            lbRegionId.TextAlign = ContentAlignment.MiddleRight;
            Controls.Add(lbRegionId);

            tbRegionId = new TextBox();
            tbRegionId.Size = tbAccessKey.Size;
            tbRegionId.Location = new Point(lbRegionId.Right + hgap, lbRegionId.Top);
            tbRegionId.Text = "cn-shanghai";
            Controls.Add(tbRegionId);

            lbUid = new Label();
            lbUid.Size = lbAccessKey.Size;
            lbUid.Location = new Point(lbRegionId.Left, lbRegionId.Bottom + vgap);
            lbUid.Text = "uid:";
            lbUid.TextAlign = ContentAlignment.MiddleRight;
            Controls.Add(lbUid);

            tbUid = new TextBox();
            tbUid.Size = tbRegionId.Size;
            tbUid.Location = new Point(lbUid.Right + hgap, lbUid.Top);
            tbUid.Text = "YOUR_UID";
            Controls.Add(tbUid);

            lbDomain = new Label();
            lbDomain.Size = lbAccessKey.Size;
            lbDomain.Location = new Point(lbUid.Left, lbUid.Bottom + vgap);
            lbDomain.Text = "domain:";
            lbDomain.TextAlign = ContentAlignment.MiddleRight;
            Controls.Add(lbDomain);

            tbDomain = new TextBox();
            tbDomain.Size = tbUid.Size;
            tbDomain.Location = new Point(lbDomain.Right + hgap, lbDomain.Top);
            tbDomain.Text = ".aliyuncs.com";
            Controls.Add(tbDomain);


            lbRegionEndpoint = new Label();
            lbRegionEndpoint.Size = lbAccessKey.Size;
            lbRegionEndpoint.Location = new Point(lbDomain.Left, lbDomain.Bottom + vgap);
            lbRegionEndpoint.Text = "RegionEndpoint:";
            lbRegionEndpoint.TextAlign = ContentAlignment.MiddleRight;
            // The endpoint row is hidden, but its bounds still place the product key row and set
            // the width of the message boxes.
            lbRegionEndpoint.Visible = false;
            Controls.Add(lbRegionEndpoint);

            tbRegionEndpoint = new TextBox();
            tbRegionEndpoint.Size = tbDomain.Size;
            tbRegionEndpoint.Location = new Point(lbRegionEndpoint.Right + hgap, lbRegionEndpoint.Top);
            tbRegionEndpoint.Text = "http://mns.endpoint.example/";
            tbRegionEndpoint.Visible = false;
            Controls.Add(tbRegionEndpoint);


            lbProductKey = new Label();
            lbProductKey.Size = lbAccessKey.Size;
            // Uses the same vertical position as the hidden endpoint label, so the product key row
            // takes that slot.
            lbProductKey.Location = new Point(lbDomain.Left, lbDomain.Bottom + vgap);
            lbProductKey.Text = "productKey:";
            lbProductKey.TextAlign = ContentAlignment.MiddleRight;
            Controls.Add(lbProductKey);

            tbProductKey = new TextBox();
            tbProductKey.Size = tbDomain.Size;
            tbProductKey.Location = new Point(lbRegionEndpoint.Right + hgap, lbRegionEndpoint.Top);
            tbProductKey.Text = "YOUR_PRODUCT_KEY";
            Controls.Add(tbProductKey);

            lbDeviceName = new Label();
            lbDeviceName.Size = lbAccessKey.Size;
            lbDeviceName.Location = new Point(lbProductKey.Left, lbProductKey.Bottom + vgap);
            lbDeviceName.Text = "deviceName:";
            lbDeviceName.TextAlign = ContentAlignment.MiddleRight;
            Controls.Add(lbDeviceName);

            tbDeviceName = new TextBox();
            tbDeviceName.Size = tbDomain.Size;
            tbDeviceName.Location = new Point(lbDeviceName.Right + hgap, lbDeviceName.Top);
            tbDeviceName.Text = "YOUR_DEVICE_NAME";
            Controls.Add(tbDeviceName);


            btnReceive = new Button();
            btnReceive.Size = new Size(60, 20);
            btnReceive.Location = new Point(tbDeviceName.Right - btnReceive.Width, tbDeviceName.Bottom + vgap);
            btnReceive.Text = "订阅";
            btnReceive.TextAlign = ContentAlignment.MiddleCenter;
            Controls.Add(btnReceive);

            tbMsgRecieve = new TextBox();
            // The width runs from the labels' left edge to the boxes' right edge: from 50 to 185 +
            // 10 + 220 = 415, which makes 365 pixels.
            tbMsgRecieve.Size = new Size(tbRegionEndpoint.Right - lbRegionEndpoint.Left, 111);
            tbMsgRecieve.Location = new Point(lbRegionId.Left, btnReceive.Bottom + vgap);
            tbMsgRecieve.Multiline = true;
            tbMsgRecieve.ScrollBars = ScrollBars.Vertical;
            tbMsgRecieve.Text = "";
            Controls.Add(tbMsgRecieve);


            // cbCmd_SelectedIndexChanged maps each item index to a template, so inserting or
            // reordering items shifts every mapping.
            cbCmd = new ComboBox();
            cbCmd.Size = new Size(200, 20);
            cbCmd.Location = new Point(tbMsgRecieve.Left, tbMsgRecieve.Bottom + vgap);
            cbCmd.Items.Add("网关指令-网关的状态信息");
            cbCmd.Items.Add("网关指令-重启网关");
            cbCmd.Items.Add("网关指令-获取网关日志");
            cbCmd.Items.Add("网关指令-获取采集日志");
            cbCmd.Items.Add("网关指令-获取系统日志");
            cbCmd.Items.Add("网关指令-获取网关接口");
            cbCmd.Items.Add("网关指令-获取网关配置");
            cbCmd.Items.Add("部署-网关");
            cbCmd.Items.Add("部署-设备");
            cbCmd.Items.Add("部署-网关配置修改");
            cbCmd.Items.Add("部署-设备配置修改");
            cbCmd.Items.Add("部署-变量配置修改");
            cbCmd.Items.Add("写变量");
            cbCmd.Items.Add("读变量");
            cbCmd.Items.Add("获取网关配置");
            cbCmd.SelectedIndexChanged += new EventHandler(cbCmd_SelectedIndexChanged);
            Controls.Add(cbCmd);


            btnPublish = new Button();
            btnPublish.Size = new Size(60, 20);
            btnPublish.Location = new Point(tbMsgRecieve.Right - btnPublish.Width, tbMsgRecieve.Bottom + vgap);
            btnPublish.Text = "发布";
            btnPublish.TextAlign = ContentAlignment.MiddleCenter;
            Controls.Add(btnPublish);


            tbMsgPublish = new TextBox();
            tbMsgPublish.Size = tbMsgRecieve.Size;
            tbMsgPublish.Location = new Point(lbRegionId.Left, btnPublish.Bottom + vgap);
            tbMsgPublish.Multiline = true;
            tbMsgPublish.ScrollBars = ScrollBars.Vertical;
            tbMsgPublish.ReadOnly = false;
            Controls.Add(tbMsgPublish);


            lbCompany = new Label();
            lbCompany.Size = new Size(tbMsgPublish.Width, lbAccessSecret.Height);
            lbCompany.Location = new Point(tbMsgPublish.Left, tbMsgPublish.Bottom + vgap);
            lbCompany.Text = "厦门物通博联·阿里云·HTTP/2";
            lbCompany.TextAlign = ContentAlignment.MiddleCenter;
            Controls.Add(lbCompany);

            btnReceive.Click += btnReceive_Click;
            btnPublish.Click += btnPublish_Click;
            BackColor = Color.FromArgb(188, 222, 216);

            CenterToScreen();

            // ReadConfig returns null on any read or decrypt failure, including a first run with
            // no file, so a blank ModelConfigInfo takes its place.
            confObj = aliyServerApi.utils.BufferCacheUtil.ReadConfig();
            if (confObj == null)
            {
                confObj = new aliyServerApi.model.ModelConfigInfo();
            }

            tbAccessKey.Text = confObj.AccessKey;
            tbAccessSecret.Text = confObj.AccessSecret;
            tbRegionId.Text = confObj.RegionId;
            tbUid.Text = confObj.Uid;
            tbDomain.Text = confObj.Domain;
            tbProductKey.Text = confObj.ProductKey;
            tbDeviceName.Text = confObj.DeviceName;

        }

        /// <summary>
        /// Fills the publish box with a JSON template for the chosen item. The user may edit it
        /// before publishing, since doPublish sends the box text as it stands. Index -1 (no
        /// selection) reaches default and leaves the box unchanged.
        /// </summary>
        private void cbCmd_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            switch (cbCmd.SelectedIndex)
            {
                // The cmdId 91 templates carry a shell command in execmd; cases 0 to 6 differ only
                // in that string.
                case 0:
                    tbMsgPublish.Text = "{\"cmdId\":91,\"execmd\":\"wtbl_gostatus text\"}";

                    break;
                case 1:
                    tbMsgPublish.Text = "{\"cmdId\":91,\"execmd\":\"reboot\"}";

                    break;
                case 2:
                    tbMsgPublish.Text = "{\"cmdId\":91,\"execmd\":\"cat /tmp/log/cloud.log\"}";

                    break;
                case 3:
                    tbMsgPublish.Text = "{\"cmdId\":91,\"execmd\":\"cat /tmp/log/collector.log\"}";

                    break;
                case 4:
                    tbMsgPublish.Text = "{\"cmdId\":91,\"execmd\":\"wtbl_logread\"}";

                    break;
                case 5:
                    tbMsgPublish.Text = "{\"cmdId\":91,\"execmd\":\"ifconfig\"}";

                    break;
                case 6:
                    tbMsgPublish.Text = "{\"cmdId\":91,\"execmd\":\"uci show network\"}";

                    break;
                // The cmdId 83 templates share one gwSn and are told apart by deployType: 1 to 5
                // across cases 7 to 11.
                case 7:
                    tbMsgPublish.Text = "{\"cmdId\":83,\"deployType\":1,\"gwSn\":\"WG285WLAN17062300548\",\"devList\":[{\"devId\":115,\"com\":\"com0\",\"baud\":9600,\"connectType\":0,\"stopBit\":1,\"parity\":\"N\",\"ip\":\"192.168.1.133\",\"dataBit\":8,\"devName\":\"测试设备A\",\"timeout\":1000,\"reportPeriod\":20,\"slaveIdExtras\":\"0\",\"protocol\":2,\"slaveId\":0,\"port\":502,\"varList\":[{\"aliasName\":\"40001\",\"rt\":4,\"addrOffset\":\"1\",\"varDot\":0,\"warnHigh\":0,\"description\":\"\",\"warnLow\":0,\"is_deploy\":true,\"varId\":2566,\"dt\":3,\"reportType\":1,\"warnLowEqual\":1,\"name\":\"40001\",\"warnHighEqual\":1,\"addrExtras\":\"2\"}],\"collPeriod\":20}]}";

                    break;
                case 8:
                    tbMsgPublish.Text = "{\"devId\":115,\"com\":\"com0\",\"baud\":9600,\"connectType\":0,\"stopBit\":1,\"parity\":\"N\",\"ip\":\"192.168.1.133\",\"dataBit\":8,\"devName\":\"测试设备B\",\"timeout\":1000,\"deployType\":2,\"reportPeriod\":20,\"slaveIdExtras\":\"0\",\"protocol\":2,\"cmdId\":83,\"slaveId\":0,\"port\":502,\"varList\":[{\"aliasName\":\"40001\",\"rt\":4,\"addrOffset\":\"1\",\"varDot\":0,\"warnHigh\":0,\"description\":\"\",\"warnLow\":0,\"is_deploy\":true,\"varId\":2566,\"dt\":1,\"reportType\":1,\"warnLowEqual\":1,\"name\":\"40001\",\"warnHighEqual\":1}],\"collPeriod\":20,\"gwSn\":\"WG285WLAN17062300548\"}";

                    break;
                case 9:
                    tbMsgPublish.Text = "{\"cmdId\":83,\"deployType\":3,\"gwSn\":\"WG285WLAN17062300548\"}";

                    break;
                case 10:
                    tbMsgPublish.Text = "{\"cmdId\":83,\"deployType\":4,\"slaveIdExtras\": \"0\",\"com\":\"com0\",\"baud\":9600,\"devId\":115,\"collPeriod\":15,\"parity\":\"N\",\"reportPeriod\":30,\"ip\":\"192.168.2.10\",\"stopBit\":1,\"timeout\":1000,\"devName\":\"测试设备C\",\"protocol\":2,\"port\":502,\"connectType\":0,\"slaveId\":5,\"dataBit\":8,\"gwSn\":\"WG285WLAN17062300548\"}";
                    break;
                case 11:
                    tbMsgPublish.Text = "{\"cmdId\":83,\"deployType\":5,\"addrExtras\":\"3\",\"devId\":115,\"addrOffset\":\"2\",\"warnHigh\":50,\"warnLow\":0,\"aliasName\":\"40002\",\"rt\":4,\"dt\":1,\"reportType\":1,\"warnLowEqual\":0,\"name\":\"40002\",\"varId\":2566,\"warnHighEqual\":0,\"gwSn\":\"WG285WLAN17062300548\"}";

                    break;
                case 13:
                    tbMsgPublish.Text = "{\"cmdId\":85,\"devId\":115,\"varId\":2566}";

                    break;
                case 14:
                    tbMsgPublish.Text = "{\"cmdId\":89}";
                    break;
                default:
                    break;
            }
        }

        private void btnPublish_Click(object sender, System.EventArgs e)
        {
            this.doPublish();
        }
        private void btnReceive_Click(object sender, System.EventArgs e)
        {
            this.doReceive();
        }

        /// <summary>
        /// Sends the publish box text to the device's user/down topic through the Pub API, signing
        /// with the key pair taken from the form.
        /// </summary>
        private void doPublish()
        {


            // This must run first, because it refreshes the regionId, accessKey, accessSecret and
            // deviceName used below and also saves them.
            DoUpdateKey();

            IClientProfile profile = DefaultProfile.GetProfile(regionId,accessKey,accessSecret);
            DefaultAcsClient client = new DefaultAcsClient(profile);
            PubRequest request = new PubRequest();
            request.ProductKey = tbProductKey.Text;

            // Builds the topic as /productKey/deviceName/user/down, so product pk1 and device dev1
            // give /pk1/dev1/user/down. An empty device name gives /pk1//user/down.
            request.TopicFullName = "/" + request.ProductKey + "/" + deviceName + "/user/down";

            // MessageContent is sent as Base64 of the UTF-8 bytes. For example, "hi" becomes the
            // bytes 68 69, which encode to aGk=.
            byte[] data = System.Text.Encoding.UTF8.GetBytes(tbMsgPublish.Text);
            request.MessageContent = System.Convert.ToBase64String(data);
            // QoS 0 sends the message once, with no delivery acknowledgement.
            request.Qos = 0;

            // The result and both SDK exception kinds are written only to the console, so the
            // window shows no outcome. Other exception types are not caught here.
            try
            {

                //Publish Message
                PubResponse response = client.GetAcsResponse(request);
                Console.WriteLine("publish message result: " + response.Success);
                Console.WriteLine(response.ErrorMessage);

            }
            catch (ServerException e)
            {
                Console.WriteLine(e.ErrorCode);
                Console.WriteLine(e.ErrorMessage);
            }
            catch (ClientException e)
            {
                Console.WriteLine(e.ErrorCode);
                Console.WriteLine(e.ErrorMessage);
            }
        }



        /// <summary>
        /// Opens the HTTP/2 subscription, with this form acting as the message callback.
        /// </summary>
        private void doReceive()
        {



            DoUpdateKey();
            
            // Disabling the button stops a further click from building a second MessageClient that
            // would replace messageClient.
            btnReceive.Enabled = false;

            iotxashttp2netsdk.iot.auth.common.Profile profile = new iotxashttp2netsdk.iot.auth.common.Profile();
            profile.AccessKey = accessKey;
            profile.AccessSecret = accessSecret;
            profile.RegionId = regionId;
            profile.Domain = domain;
            profile.Url = regionEndpoint;
            profile.CleanSession = false;
            // Runs after every profile field is set and before the MessageClient is created from
            // the profile.
            profile.GetAccessKeyAuthParams();
            messageClient = new MessageClient(profile);

            // connect backend
            messageClient.DoConnection(this);

           
        }


        /// <summary>
        /// Copies every text box into the fields and derives the HTTP/2 endpoint. It also writes
        /// the same values to conf.dat, so every publish or subscribe click saves the form.
        /// </summary>
        private void DoUpdateKey()
        {
            accessKey = tbAccessKey.Text;
            accessSecret = tbAccessSecret.Text;
            regionId = tbRegionId.Text;
            uid = tbUid.Text;
            domain = tbDomain.Text;
            regionEndpoint = "https://" + uid + ".iot-as-http2." + regionId + domain;

            productKey = tbProductKey.Text;
            deviceName = tbDeviceName.Text;

            confObj.AccessKey = accessKey;
            confObj.AccessSecret = accessSecret;
            confObj.RegionId = regionId;
            confObj.Uid = uid;
            confObj.Domain = domain;
            confObj.ProductKey = productKey;
            confObj.DeviceName = deviceName;
            DoWriteConfig(confObj);
        }

        /// <summary>
        /// Decodes Base64 text into a string in the given encoding. FromBase64String sits outside
        /// the try, so malformed Base64 throws FormatException to the caller. Only a failure in
        /// GetString returns the input unchanged, and an empty input yields an empty string.
        /// </summary>
        private static String Base64Decode(System.Text.Encoding encodeType, String result)
        {
            String decode = String.Empty;
            byte[] bytes = Convert.FromBase64String(result);
            try
            {
                decode = encodeType.GetString(bytes);
            }
            catch
            {
                decode = result;
            }
            return decode;
        }

    /// <summary>
    /// Delegates to BufferCacheUtil, which encrypts the settings and overwrites conf.dat.
    /// </summary>
    private void DoWriteConfig(aliyServerApi.model.ModelConfigInfo obj)
    {

        aliyServerApi.utils.BufferCacheUtil.SaveConfig(obj);
    }
        /// <summary>
        /// If subscribe was never clicked, messageClient is null and the null-conditional call does
        /// nothing.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            flag = false;
            messageClient?.DoDisconnection();
        }



        /// <summary>
        /// Called for each HTTP/2 message because doReceive passed this form to DoConnection.
        /// Invoke runs the update on the thread that created the text box, as WinForms requires,
        /// and blocks until it finishes. The message is then reported as CommitSuccess.
        /// </summary>
        public ConsumeAction Consume(Http2ConsumeMessage http2ConsumeMessage)
        {

            Console.WriteLine("receive message: " + http2ConsumeMessage.Topic);

            tbMsgRecieve.Invoke(new EventHandler(delegate
            {
                // The payload bytes are read as UTF-8, so other encodings show as garbled text.
                String receiveMsg = System.Text.Encoding.UTF8.GetString(http2ConsumeMessage.Payload);

                tbMsgRecieve.Text += "topic:" + http2ConsumeMessage.Topic;
                tbMsgRecieve.Text += "\r\n";
                tbMsgRecieve.Text += "payload:" + receiveMsg;
                tbMsgRecieve.Text += "\r\n";

                // Moves the caret to the end of the text and scrolls so the newest message stays
                // visible.
                tbMsgRecieve.SelectionStart = tbMsgRecieve.Text.Length;
                tbMsgRecieve.ScrollToCaret();

            }));


            return ConsumeAction.CommitSuccess;
        }

        /// <summary>
        /// InitializeComponent never creates components, so it stays null and only base disposal
        /// runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets up the fixed-size dialog frame, title, icon and the FormClosing hook. It runs
        /// before the constructor adds any control.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.SuspendLayout();
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(475, 566);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Text = "物通博联AMQTT服务端DEMO--HTTP/2";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.ResumeLayout(false);

        }
    }
}
