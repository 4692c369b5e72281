/*
 * Holds the client settings that the rest of the SDK reads through the ClientData.Instance
 * singleton: server base URL, decoded private key, default password, log options and network
 * limits. On first access the getter creates the instance and fills it from fenrelio.config beside
 * the DLL. Alternatively, NewBuilder(...).build() or the Instance setter installs a ready-made
 * instance without reading any file. The endpoint URLs are recomputed from SERVER_URL on every
 * read.
 */
using System;
using System.Text;
using System.IO;
using com.sprite.fenrelio.helper;

namespace com.sprite.fenrelio.data
{
    public class ClientData
    {
        /// <summary>
        /// 支付平台版本
        /// </summary>
        public static String VERSION = "CV1.001";
        public static String RELEASE_DATE = "2015-08-06";

        /// <summary>
        /// 正式环境的服务器地址
        /// </summary>
        public String WXPAY_URL { get { return SERVER_URL.TrimEnd('/') + "/service/wpay.api"; } }
        public String ALIPAY_URL { get { return SERVER_URL.TrimEnd('/') + "/service/alipay.api"; } }
        public String UNITIVE_URL { get { return SERVER_URL.TrimEnd('/') + "/service/unitive.api"; } }



        /// <summary>
        /// 日志文件位置
        /// </summary>
        public String LOG_PATH { get; set; }
        /// <summary>
        /// 服务器地址
        /// </summary>
        public String SERVER_URL { get; set; }
        /// <summary>
        /// 平台给您的私钥
        /// </summary>
        public String PRIVATE_KEY { get; set; }
        /// <summary>
        /// 平台给您的设备的缺省密码
        /// </summary>
        public String DEFAULT_PWD { get; set; }
        /// <summary>
        /// 配置连接失败重试的次数，默认14次
        /// </summary>
        public int RETRY = 14;
        /// <summary>
        /// 配置重试时间,默认5秒
        /// </summary>
        public int RETRY_DELAY = 5000;
        /// <summary>
        /// 配置连接超时的时间，默认20秒
        /// </summary>
        public int TIMEOUT = 20000;
        /// <summary>
        /// 是否打印日志信息（用于客户端调试使用）
        /// </summary>
        public bool PRINT_LOG = true;

        private static readonly object SynObject = new object();
        protected static ClientData instance = null;
        private ClientData() { }

        public static ClientData Instance
        {
            get
            {
                lock (SynObject)
                {
                    // instance is assigned before initClient runs. initClient logs through
                    // LogHelper, which reads ClientData.Instance again on the same thread; because
                    // the lock is reentrant, the null check then returns this partly filled object
                    // instead of recursing. If initClient throws, instance stays assigned, so
                    // later reads return it without a reload.
                    if (instance == null)
                    {
                        instance = new ClientData();
                        instance.initClient();
                    }
                    return instance;
                }
            }
            set { instance = value; }
        }

        void initClient()
        {
            try
            {
                string config_file_path = StringUtils.getDllPath() +"\\fenrelio.config";
                if (!File.Exists(config_file_path))
                {
                    // A missing file, and any later failure such as a print_log value that
                    // bool.Parse rejects, ends as CONFIG_EXCEPTION from the catch below, which
                    // replaces the original exception.
                    throw new ClientException(ClientException.CONFIG_EXCEPTION);
                }

                string content = File.ReadAllText(config_file_path, Encoding.UTF8);

                SERVER_URL = StringUtils.extractXmlNode(content, "server_url");
                // The file holds the key in the encoded form that DataHelper.EncodePrivateKey
                // produces. Decoding strips its random prefix, and DecodePrivateKey logs a bad
                // value instead of throwing.
                PRIVATE_KEY = DataHelper.DecodePrivateKey(StringUtils.extractXmlNode(content, "private_key"));
                DEFAULT_PWD = StringUtils.extractXmlNode(content, "password");
                LOG_PATH = StringUtils.extractXmlNode(content, "log_path");
                string printlog = StringUtils.extractXmlNode(content, "print_log");
                if (StringUtils.isNotBlank(printlog))
                {
                    PRINT_LOG = bool.Parse(printlog);
                }

                // LOG_PATH and PRINT_LOG are already set at this point, so these lines go to the
                // configured log location. The key and the password are masked.
                LogHelper.Info(this.GetType(), "加载配置文件内容：");
                LogHelper.Info(this.GetType(), "server_url：" + this.SERVER_URL);
                LogHelper.Info(this.GetType(), "private_key：" + "******");
                LogHelper.Info(this.GetType(), "password：" + "******");
                LogHelper.Info(this.GetType(), "log_path：" + this.LOG_PATH);
                LogHelper.Info(this.GetType(), "print_log：" + this.PRINT_LOG);

            }
            catch (Exception ex)
            {
                throw new ClientException(ClientException.CONFIG_EXCEPTION);
            }

        }

        public static ClientBuilder NewBuilder(String url, String privateKey)
        {
            return new ClientBuilder(url, privateKey);
        }

        public class ClientBuilder
        {
            private String url;
            private String privateKey;
            private String logPath;
            private String password;
            private bool printLog;

            public ClientBuilder(String url, String privateKey)
            {
                this.url = url;
                // The builder also expects the encoded key form and decodes it straight away.
                this.privateKey = DataHelper.DecodePrivateKey(privateKey);
            }

            public ClientBuilder SetLogPath(String path)
            {
                logPath = path;
                return this;
            }

            public ClientBuilder SetPassword(String pwd)
            {
                password = pwd;
                return this;
            }

            public ClientBuilder SetPrintLog(bool printLog)
            {
                this.printLog = printLog;
                return this;
            }

            public void build()
            {
                // Values never set on the builder stay null here. PRINT_LOG is false unless
                // SetPrintLog(true) was called, whereas the class default is true. RETRY,
                // RETRY_DELAY and TIMEOUT keep their field defaults.
                ClientData instance = new ClientData();
                instance.SERVER_URL = url;
                instance.PRIVATE_KEY = privateKey;
                instance.LOG_PATH = logPath;
                instance.DEFAULT_PWD = password;
                instance.PRINT_LOG =  printLog;
                ClientData.instance = instance;
            }
        }
    }
}
