// Stand-in for the payment platform server that belmerio.dll posts to (server_url + /service/wpay.api,
// /service/alipay.api, /service/unitive.api), which can't be had here. It checks the request's MD5
// signature, decrypts its AES data, checks the device's DSN, and keeps trades and refunds in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace stubs
{
    public class PayServer
    {
        class Trade { public string Channel, Account, ReqSeq, TransSeq, Status = "W", PayTime = ""; public long TotalFee, Refunded; }
        class Refund { public string ReqSeq, RefundSeq, Status = "W"; public Trade Trade; public long Fee; }
        class Refusal : Exception { public string Code; public Refusal(string code, string msg) : base(msg) { Code = code; } }

        // the request types of each path, in the order: pay, query pay, refund, query refund, native pay, native query pay
        static readonly Dictionary<string, string[]> Channels = new Dictionary<string, string[]>
        {
            { "/service/wpay.api", new[] { "scan_pay_request", "query_pay_request", "refund_fee_request", "query_refund_request" } },
            { "/service/alipay.api", new[] { "alipay_scan_pay_request", "alipay_query_pay_request", "alipay_refund_fee_request", "alipay_query_refund_request" } },
            { "/service/unitive.api", new[] { "unitive_pay_request", "unitive_query_pay_request", "unitive_refund_request", "unitive_query_refund_request", "unitive_native_pay_request", "unitive_native_query_pay_request" } },
        };
        const long PaidAtOnceUpTo = 100000;

        readonly string key;
        readonly Dictionary<string, string> devices = new Dictionary<string, string>();
        readonly List<Trade> trades = new List<Trade>();
        readonly List<Refund> refunds = new List<Refund>();
        readonly HttpListener listener = new HttpListener();
        long seq;

        public PayServer(string key, IDictionary<string, string> devices)
        {
            this.key = key;
            foreach (var d in devices) this.devices[d.Key.ToLower()] = d.Value;
        }

        public static int Main(string[] args)
        {
            int port = 18080;
            string key = null;
            var devices = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--key") key = args[i + 1];
                else if (args[i] == "--device") { string[] d = args[i + 1].Split(new[] { ':' }, 2); devices[d[0]] = d.Length > 1 ? d[1] : ""; }
            }
            if (key == null || key.Length != 16 || devices.Count == 0)
            {
                Console.Error.WriteLine("usage: PayServer.exe [--port 18080] --key <16-character private key> --device <account>:<password> [--device ...]");
                return 2;
            }
            new PayServer(key, devices).Start(port);
            Console.WriteLine("payment platform stand-in listening on http://127.0.0.1:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        public void Start(int port)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch (Exception) { return; }
                    Serve(context);
                }
            }) { IsBackground = true }.Start();
        }

        void Serve(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath, reply;
            try
            {
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                reply = Handle(path, body);
            }
            catch (Exception e)
            {
                Console.WriteLine("{0:HH:mm:ss} {1} refused: {2}", DateTime.Now, path, e.Message);
                reply = "-1";
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        string Handle(string path, string body)
        {
            XElement envelope = XElement.Parse(body);
            string dsn = Field(envelope, "dsn"), cipher = Field(envelope, "data");
            if (Md5(key + dsn + cipher) != Field(envelope, "signature")) throw new InvalidDataException("signature does not match");
            XElement req = XElement.Parse(Aes(key, cipher, false));
            string type = Field(req, "request_type"), account = Field(req, "account");
            XElement res = new XElement("data",
                new XElement("response_type", Regex.Replace(type, "_request$", "") + "_response"),
                new XElement("req_seq", Field(req, "req_seq")),
                new XElement("res_seq", NewSeq()),
                new XElement("server_time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
            try
            {
                Process(path, type, account, dsn, req, res);
                res.Add(new XElement("result", "Y"), new XElement("code", "0000"), new XElement("msg", "OK"));
            }
            catch (Refusal r)
            {
                res.Add(new XElement("result", "N"), new XElement("code", r.Code), new XElement("msg", r.Message));
            }
            Console.WriteLine("{0:HH:mm:ss} {1} {2} {3}: result {4} status {5} code {6}", DateTime.Now, path, type, account,
                Field(res, "result"), Field(res, "status"), Field(res, "code"));
            string timestamp = DateTime.Now.ToString("yyyyMMddHHmmss");
            string data = Aes(dsn.Substring(0, 16), res.ToString(SaveOptions.DisableFormatting), true);
            return "<response><timestamp>" + timestamp + "</timestamp><data>" + data + "</data><signature>"
                + Md5(dsn + timestamp + data) + "</signature></response>";
        }

        void Process(string path, string type, string account, string dsn, XElement req, XElement res)
        {
            // the DSN alone names the device where the request carries no account (the client's own follow-up queries)
            account = account.ToLower();
            if (account == "") foreach (var d in devices) if (Dsn(d.Key, d.Value) == dsn) account = d.Key;
            string password;
            if (!devices.TryGetValue(account, out password)) throw new Refusal("ACCOUNT_ERROR", "account is not registered");
            if (Dsn(account, password) != dsn) throw new Refusal("DSN_ERROR", "device serial number does not match the account's password");
            string[] types;
            int op = Channels.TryGetValue(path, out types) ? Array.IndexOf(types, type) : -1;
            string reqSeq = Field(req, "req_seq"), ori = Field(req, "ori_seq"), trans = Field(req, "trans_seq");
            long fee;
            if (op == 0 || op == 4)
            {
                if (reqSeq == "" || !Fen(Field(req, "total_fee"), out fee) || (op == 0 && !Regex.IsMatch(Field(req, "auth_code"), "^[0-9]+$")))
                    throw new Refusal("PARAM_ERROR", "req_seq, a numeric auth_code and a positive total_fee in fen are required");
                Trade t = trades.Find(x => x.Channel == path && x.Account == account && x.ReqSeq == reqSeq);
                if (t == null)
                {
                    t = new Trade { Channel = path, Account = account, ReqSeq = reqSeq, TransSeq = NewSeq(), TotalFee = fee };
                    if (op == 0 && fee <= PaidAtOnceUpTo) Pay(t);
                    trades.Add(t);
                }
                AddTrade(res, t);
            }
            else if (op == 1 || op == 5)
            {
                Trade t = trades.Find(x => x.Channel == path && x.Account == account && ((ori != "" && x.ReqSeq == ori) || (trans != "" && x.TransSeq == trans)));
                if (t == null) throw new Refusal("TRADE_NOT_EXIST", "no such trade");
                if (t.Status == "W") Pay(t);
                AddTrade(res, t);
            }
            else if (op == 2)
            {
                Refund r = refunds.Find(x => reqSeq != "" && x.ReqSeq == reqSeq && x.Trade.Channel == path && x.Trade.Account == account);
                if (r == null)
                {
                    Trade t = trades.Find(x => x.Channel == path && x.Account == account && x.TransSeq == trans && x.Status == "S");
                    if (t == null) throw new Refusal("TRADE_NOT_PAID", "trans_seq names no paid trade");
                    if (!Fen(Field(req, "refund_fee"), out fee) || fee > t.TotalFee - t.Refunded)
                        throw new Refusal("REFUND_FEE_ERROR", "refund_fee must be positive and no larger than what is not yet refunded");
                    r = new Refund { ReqSeq = reqSeq, RefundSeq = NewSeq(), Trade = t, Fee = fee };
                    t.Refunded += fee;
                    refunds.Add(r);
                }
                AddRefund(res, r);
            }
            else if (op == 3)
            {
                string refundSeq = Field(req, "refund_seq");
                Refund r = refunds.FindLast(x => x.Trade.Channel == path && x.Trade.Account == account && ((ori != "" && x.ReqSeq == ori)
                    || (refundSeq != "" && x.RefundSeq == refundSeq) || (trans != "" && x.Trade.TransSeq == trans)));
                if (r == null) throw new Refusal("REFUND_NOT_EXIST", "no such refund");
                r.Status = "S";
                AddRefund(res, r);
            }
            else throw new Refusal("TYPE_ERROR", "request type " + type + " is not served on " + path);
        }

        static void Pay(Trade t)
        {
            t.Status = "S";
            t.PayTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        static void AddTrade(XElement res, Trade t)
        {
            res.Add(new XElement("trans_seq", t.TransSeq), new XElement("status", t.Status), new XElement("total_fee", t.TotalFee),
                new XElement("cash_fee", t.Status == "S" ? t.TotalFee : 0), new XElement("coupon_fee", 0), new XElement("pay_time", t.PayTime));
        }

        static void AddRefund(XElement res, Refund r)
        {
            res.Add(new XElement("trans_seq", r.Trade.TransSeq), new XElement("refund_seq", r.RefundSeq), new XElement("status", r.Status),
                new XElement("total_fee", r.Trade.TotalFee), new XElement("refund_fee", r.Fee), new XElement("cash_fee", r.Fee), new XElement("coupon_fee", 0));
        }

        string Dsn(string account, string password)
        {
            return Md5(account + key + Md5(password));
        }

        static bool Fen(string text, out long fee)
        {
            return long.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out fee) && fee > 0;
        }

        static string Field(XElement e, string name)
        {
            return (string)e.Element(name) ?? "";
        }

        string NewSeq()
        {
            return DateTime.Now.ToString("yyyyMMddHHmmss") + (++seq % 1000000).ToString("D6");
        }

        static string Md5(string text)
        {
            using (MD5 md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
        }

        static string Aes(string key, string text, bool encrypt)
        {
            byte[] k = Encoding.UTF8.GetBytes(key);
            using (var aes = new RijndaelManaged { Key = k, IV = k, Mode = CipherMode.CBC, Padding = PaddingMode.Zeros })
            {
                byte[] input = encrypt ? Encoding.UTF8.GetBytes(text) : Convert.FromBase64String(text);
                ICryptoTransform transform = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor();
                byte[] output = transform.TransformFinalBlock(input, 0, input.Length);
                return encrypt ? Convert.ToBase64String(output) : Encoding.UTF8.GetString(output).TrimEnd('\0');
            }
        }
    }
}
