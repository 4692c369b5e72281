/*
 * Exercises YSTMain and its helper classes against one PayServer, started on a free loopback port
 * with the single device shop1 and password 123456. Pay, Refund and Query build request XML as
 * strings, YSTMain's channel methods send it, and Node reads replies back. The expectations follow
 * PayServer's rules: a barcode pay of at most 100000 fen is paid at once, a larger one or a native
 * pay stays W until queried, and a refund query marks its refund S. The constructor builds the
 * configuration before every test, and tests run one at a time because that configuration is
 * static.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using com.sprite.fenrelio;
using com.sprite.fenrelio.data;
using com.sprite.fenrelio.helper;
using com.sprite.fenrelio.oxm;
using com.sprite.fenrelio.wpay.protocol;
using Xunit;

// ClientData.Instance is one static instance: the tests take turns
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class YSTMainTests
{
    /// <summary>
    /// Sixteen characters, the length PayServer.Main insists on; the server checks signatures and
    /// decrypts requests with it, while the client receives it encoded through EncodePrivateKey.
    /// </summary>
    const string Key = "TestPrivateKey16";
    /// <summary>
    /// A static initializer, so the server starts once for the class and its in-memory trades and
    /// refunds outlive each test, which is why requests use a fresh Seq().
    /// </summary>
    static readonly string Url = StartServer();
    readonly YSTMain main = new YSTMain();

    /// <summary>
    /// Binding to port 0 lets the system pick an unused port, which is read and then released so
    /// the caller can bind it.
    /// </summary>
    static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    static string StartServer()
    {
        int port = FreePort();
        // The password registered here must equal the one the constructor configures, because the
        // server recomputes the device serial number from the registered password and compares it
        // with the request's.
        new stubs.PayServer(Key, new Dictionary<string, string> { { "shop1", "123456" } }).Start(port);
        return "http://127.0.0.1:" + port + "/";
    }

    // a link to the stand-in that never answers its second request: that query times out
    static string LinkLosingSecondRequest()
    {
        string link = "http://127.0.0.1:" + FreePort() + "/";
        var listener = new HttpListener();
        listener.Prefixes.Add(link);
        listener.Start();
        new Thread(() =>
        {
            // n counts from 1 and never resets, so only the second request reaching this link is
            // dropped; every later one is forwarded again.
            for (int n = 1; ; n++)
            {
                HttpListenerContext c = listener.GetContext();
                // The second context is neither read, answered nor closed, so the client waits
                // until its TIMEOUT runs out.
                if (n == 2) continue;
                string body = new StreamReader(c.Request.InputStream).ReadToEnd();
                // Url already ends in '/', so the leading '/' is trimmed: /service/wpay.api is
                // forwarded to Url + service/wpay.api, and the reply is relayed unchanged.
                byte[] answer = Encoding.UTF8.GetBytes(new WebClient().UploadString(Url + c.Request.Url.AbsolutePath.TrimStart('/'), body));
                c.Response.OutputStream.Write(answer, 0, answer.Length);
                c.Response.Close();
            }
        }) { IsBackground = true }.Start();
        return link;
    }

    /// <summary>
    /// xUnit makes a new instance per test, so this runs before each one and builds the
    /// configuration again after a test may have redirected or tuned it.
    /// </summary>
    public YSTMainTests()
    {
        ClientData.NewBuilder(Url, DataHelper.EncodePrivateKey(Key)).SetPassword("123456").SetPrintLog(false).build();
    }

    /// <summary>
    /// Twenty hex characters of a new Guid; a reused req_seq would make the shared server return
    /// the earlier trade or refund instead of creating one.
    /// </summary>
    static string Seq() { return Guid.NewGuid().ToString("N").Substring(0, 20); }

    static string Node(string xml, string name) { return StringUtils.extractXmlNode(xml, name); }

    /// <summary>
    /// The auth_code is all digits, as the server requires for a barcode pay; fee is in fen and
    /// must be positive.
    /// </summary>
    static string Pay(string type, string reqSeq, int fee)
    {
        return "<data><request_type>" + type + "</request_type><req_seq>" + reqSeq + "</req_seq><account>shop1</account>"
            + "<auth_code>134567890123456789</auth_code><total_fee>" + fee + "</total_fee><prod_info>coffee</prod_info></data>";
    }

    /// <summary>
    /// Stays under the 100000 fen limit, so the trade is S at once, the state the server requires
    /// before it accepts a refund naming this trans_seq.
    /// </summary>
    string PaidTrade(int fee)
    {
        string result;
        Assert.Equal(1, main.YSTWeixinPay(Pay("scan_pay_request", Seq(), fee), out result));
        return Node(result, "trans_seq");
    }

    static string Refund(string reqSeq, string transSeq, int fee)
    {
        return "<data><request_type>refund_fee_request</request_type><req_seq>" + reqSeq + "</req_seq><account>shop1</account>"
            + "<trans_seq>" + transSeq + "</trans_seq><refund_fee>" + fee + "</refund_fee><reason>returned</reason></data>";
    }

    /// <summary>
    /// Only ori_seq names the target: the server matches it against a trade's req_seq for pay
    /// queries and a refund's req_seq for refund queries.
    /// </summary>
    static string Query(string type, string oriSeq)
    {
        return "<data><request_type>" + type + "</request_type><account>shop1</account><ori_seq>" + oriSeq + "</ori_seq></data>";
    }

    [Fact]
    public void BarcodePayOnEachChannel()
    {
        string result;
        // 1000 fen is below the 100000 limit, so each channel's first reply already carries status
        // S.
        Assert.Equal(1, main.YSTWeixinPay(Pay("scan_pay_request", Seq(), 1000), out result));
        Assert.Equal("S", Node(result, "status"));
        Assert.True(main.isSuccess(result));

        result = main.YSTAliPay1(Pay("alipay_scan_pay_request", Seq(), 1000));
        // The server drops the trailing _request and appends _response, so alipay_scan_pay_request
        // comes back as alipay_scan_pay_response.
        Assert.Equal("alipay_scan_pay_response", Node(result, "response_type"));
        Assert.True(main.isSuccess(result));

        Assert.Equal(1, main.YSTUnitivePay(Pay("unitive_pay_request", Seq(), 1000), out result));
        Assert.Equal("unitive_pay_response", Node(result, "response_type"));
        Assert.True(main.isSuccess(result));
    }

    [Fact]
    public void WaitingPaymentIsQueriedByTheLibrary()
    {
        string result;
        // 250000 fen exceeds the limit, so the pay reply says W; the test expects the library to
        // return the query reply instead, and the server answers that query by paying the trade.
        Assert.Equal(1, main.YSTAliPay(Pay("alipay_scan_pay_request", Seq(), 250000), out result));
        Assert.Equal("alipay_query_pay_response", Node(result, "response_type"));
        Assert.Equal("S", Node(result, "status"));

        // a query that is lost does not end the queries: the next one finds the payment paid
        ClientData.Instance.SERVER_URL = LinkLosingSecondRequest();
        // RETRY_DELAY 0 removes the pause between queries, and TIMEOUT bounds the wait on the
        // dropped one.
        ClientData.Instance.RETRY_DELAY = 0;
        ClientData.Instance.TIMEOUT = 1000;
        Assert.Equal(1, main.YSTWeixinPay(Pay("scan_pay_request", Seq(), 250000), out result));
        Assert.Equal("S", Node(result, "status"));

        // SERVER_URL still names the proxy, whose count is past 2 and which now forwards
        // everything, so RETRY set to 0 is the only change from the call above.
        ClientData.Instance.RETRY = 0;
        Assert.Equal(0, main.YSTWeixinPay(Pay("scan_pay_request", Seq(), 250000), out result));
        Assert.Equal("<data><code>E00000</code><msg>用户超时未支付</msg></data>", result);
    }

    [Fact]
    public void QueryPay()
    {
        string reqSeq = Seq(), result;
        main.YSTWeixinPay(Pay("scan_pay_request", reqSeq, 1200), out result);
        Assert.Equal(1, main.YSTWeixinPay(Query("query_pay_request", reqSeq), out string queried));
        Assert.Equal(Node(result, "trans_seq"), Node(queried, "trans_seq"));
        Assert.Equal("1200", Node(queried, "total_fee"));
        Assert.True(main.isSuccess(queried));

        // the req_seq of the library's queries: two made at one instant differ
        var barrier = new Barrier(2);
        string[] mine = new string[200], other = new string[200];
        var thread = new Thread(() => { for (int i = 0; i < other.Length; i++) { barrier.SignalAndWait(); other[i] = DataHelper.GenRnd20LenStr(); } });
        thread.Start();
        for (int i = 0; i < mine.Length; i++) { barrier.SignalAndWait(); mine[i] = DataHelper.GenRnd20LenStr(); }
        thread.Join();
        for (int i = 0; i < mine.Length; i++) Assert.NotEqual(mine[i], other[i]);
    }

    [Fact]
    public void RefundWaitsThenIsQueriedByTheLibrary()
    {
        string transSeq = PaidTrade(1000), result;
        // 300 of the 1000 fen; the server records the refund as W, and the test expects the reply
        // of the library's refund query, which the server answers with S.
        Assert.Equal(1, main.YSTWeixinPay(Refund(Seq(), transSeq, 300), out result));
        Assert.Equal("query_refund_response", Node(result, "response_type"));
        Assert.Equal("S", Node(result, "status"));
        Assert.Equal("300", Node(result, "refund_fee"));

        // 701 fen is one more than the 700 left after the 300 refund, so the server refuses with
        // REFUND_FEE_ERROR and result N.
        Assert.Equal(0, main.YSTWeixinPay(Refund(Seq(), transSeq, 701), out result));
        Assert.Equal("N", Node(result, "result"));
        Assert.False(main.isSuccess(result));

        // a refund query that is lost does not end the queries
        ClientData.Instance.SERVER_URL = LinkLosingSecondRequest();
        ClientData.Instance.RETRY_DELAY = 0;
        ClientData.Instance.TIMEOUT = 1000;
        // 200 fen fits in the 700 still unrefunded; through the proxy, request 1 is this refund
        // and request 2, the first refund query, is dropped.
        Assert.Equal(1, main.YSTWeixinPay(Refund(Seq(), transSeq, 200), out result));
        Assert.Equal("S", Node(result, "status"));
    }

    [Fact]
    public void QueryRefund()
    {
        string refundSeq = Seq(), result;
        // Refunds the whole 1000 fen with refundSeq as the refund's req_seq, so the query below
        // can name it through ori_seq.
        main.YSTWeixinPay(Refund(refundSeq, PaidTrade(1000), 1000), out result);
        Assert.Equal(1, main.YSTWeixinPay(Query("query_refund_request", refundSeq), out string queried));
        Assert.Equal(Node(result, "refund_seq"), Node(queried, "refund_seq"));
        Assert.True(main.isSuccess(queried));
    }

    [Fact]
    public void NativePayAndItsQuery()
    {
        string reqSeq = Seq(), result;
        // A native pay needs no auth_code, and the server never pays it at once, whatever the fee.
        string native = "<data><request_type>unitive_native_pay_request</request_type><req_seq>" + reqSeq + "</req_seq><account>shop1</account><total_fee>800</total_fee></data>";
        Assert.Equal(1, main.YSTUnitivePay(native, out result));
        Assert.Equal("W", Node(result, "status"));
        // isSuccess is false while the status is W; the query below makes the server pay the
        // trade, so it then gives true.
        Assert.False(main.isSuccess(result));

        Assert.True(main.isSuccess(main.YSTUnitivePay(Query("unitive_native_query_pay_request", reqSeq))));
    }

    [Fact]
    public void InputMistakesReturnTheirErrors()
    {
        string result;
        Assert.Equal(0, main.YSTWeixinPay("  ", out result));
        Assert.Equal("<data><code>E00000</code><msg>传入数据为空</msg></data>", result);

        Assert.Equal(0, main.YSTWeixinPay("<data><request_type>pay</request_type><account>shop1</account></data>", out result));
        Assert.Equal("未知的请求类型", Node(result, "msg"));

        // The closing data tag is missing, so the request cannot be parsed and the general error
        // message is expected.
        Assert.Equal(0, main.YSTWeixinPay("<data><request_type>scan_pay_request</request_type><account>shop1</account>", out result));
        Assert.Equal("系统处理未知异常，请检查日志文件", Node(result, "msg"));

        // A password other than the registered 123456 gives a different device serial number,
        // which the server rejects with DSN_ERROR.
        string wrongPassword = Pay("scan_pay_request", Seq(), 100).Replace("</account>", "</account><password>654321</password>");
        Assert.Equal(0, main.YSTWeixinPay(wrongPassword, out result));
        Assert.Equal("DSN_ERROR", Node(result, "code"));
    }

    [Fact]
    public void ConfigurationFromTheShippedFileAndFromTheBuilder()
    {
        // After clearing Instance, the test expects the next read to build a configuration from
        // the shipped file; its port 18080 is PayServer.Main's default.
        ClientData.Instance = null;
        ClientData config = ClientData.Instance;
        Assert.Equal("http://127.0.0.1:18080/service/unitive.api", config.UNITIVE_URL);
        Assert.Equal(Key, config.PRIVATE_KEY);
        Assert.Equal("123456", config.DEFAULT_PWD);

        string logPath = Path.Combine(Path.GetTempPath(), Seq());
        ClientData.NewBuilder(Url, DataHelper.EncodePrivateKey(Key)).SetPassword("123456").SetLogPath(logPath).SetPrintLog(true).build();
        string reqSeq = Seq();
        // The request carries the right password in clear, and the checks below expect the log to
        // hold the req_seq but not the password.
        Assert.True(main.isSuccess(main.YSTWeixinPay1(Pay("scan_pay_request", reqSeq, 100).Replace("</account>", "</account><password>123456</password>"))));
        string log = File.ReadAllText(Path.Combine(logPath, DateTime.Now.ToString("yyyy-MM-dd") + ".log"));
        Assert.Contains("<req_seq>" + reqSeq + "</req_seq>", log);
        Assert.DoesNotContain("<password>123456", log);
        Directory.Delete(logPath, true);

        // a key that the server does not know: the server refuses the request outright
        ClientData.NewBuilder(Url, DataHelper.EncodePrivateKey("WrongPrivateKey6")).SetPassword("123456").build();
        string result;
        Assert.Equal(0, main.YSTWeixinPay(Pay("scan_pay_request", Seq(), 100), out result));
        Assert.Equal("E00000", Node(result, "code"));
    }

    [Fact]
    public void IsSuccessVersionAndDllPath()
    {
        // Together these expect isSuccess to hold only when result is Y and status is S.
        Assert.False(main.isSuccess("<data><result>N</result><status>S</status></data>"));
        Assert.True(main.isSuccess("<data><result>Y</result><status>S</status></data>"));
        Assert.False(main.isSuccess("<data><result>Y</result><status>F</status></data>"));
        Assert.Equal("CV1.001", main.getVersion());
        Assert.True(File.Exists(Path.Combine(main.getDllPath(), "belmerio.dll")));
    }

    [Fact]
    public void ResultIsReadIntoItsResponseClassAndByXmlHelper()
    {
        string reqSeq = Seq();
        // 1500 fen is paid at once, so the query reply below shows status S and a cash_fee equal
        // to the total fee.
        main.YSTWeixinPay1(Pay("scan_pay_request", reqSeq, 1500));
        string result = main.YSTWeixinPay1(Query("query_pay_request", reqSeq));
        QuerypayResponse response = XmlSerializerUtils.Deserialize<QuerypayResponse>(typeof(QuerypayResponse), result);
        Assert.Equal("1500", response.TotalFee);
        Assert.Equal("S", response.Status);
        Assert.Equal("query_pay_response", response.ResponseType);

        Assert.Equal(1500, XmlHelper.GetIntNode("cash_fee", result));
        // pay_time holds a date and time, not a number, and GetIntNode is expected to give 0 for
        // it.
        Assert.Equal(0, XmlHelper.GetIntNode("pay_time", result));
        Assert.Equal(15.5, XmlHelper.GetDoubleNode("fee", "<fee>15.5</fee>"));
        Assert.Equal(new object[] { "1", "2" }, XmlHelper.GetXMLNodes("v", "<a><v>1</v><v>2</v></a>").ToArray());
        // With the second v left unclosed, only the first value is expected back.
        Assert.Equal(new object[] { "1" }, XmlHelper.GetXMLNodes("v", "<a><v>1</v><v>2</a>").ToArray());
        Assert.Throws<ClientException>(() => XmlSerializerUtils.Deserialize<QuerypayResponse>(typeof(QuerypayResponse), "<data>"));
    }

    [Fact]
    public void CallerHelpers()
    {
        Assert.Equal(Key, DataHelper.DecodePrivateKey(DataHelper.EncodePrivateKey(Key)));
        Assert.True(DataHelper.ValidateMoneyInput("12.34"));
        Assert.True(DataHelper.ValidateMoneyInput("0.5"));
        // Expected rules: no leading zero before the whole part, at most two decimals, no sign.
        Assert.False(DataHelper.ValidateMoneyInput("012.34"));
        Assert.False(DataHelper.ValidateMoneyInput("1.234"));
        Assert.False(DataHelper.ValidateMoneyInput("-1"));
        // Yuan to fen: 12.34 times 100 gives 1234.
        Assert.Equal("1234", DataHelper.UpdateYuan2Fen("12.34"));
        Assert.Equal("收银 receipt 42", MyAES.AESDecrypt(MyAES.AESEncrypt("收银 receipt 42")));
    }
}
