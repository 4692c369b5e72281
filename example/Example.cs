using System;
using System.IO;
using com.sprite.fenrelio;

// The cashier's part: hands one request XML to YSTMain on the chosen channel and prints what comes back.
// usage: Example.exe wxpay|alipay|unitive [request.xml]   (without a file, the request is read from standard input)
class Example
{
    static int Main(string[] args)
    {
        if (args.Length < 1 || Array.IndexOf(new[] { "wxpay", "alipay", "unitive" }, args[0]) < 0)
        {
            Console.Error.WriteLine("usage: Example.exe wxpay|alipay|unitive [request.xml]");
            return 2;
        }
        string request = args.Length > 1 ? File.ReadAllText(args[1]) : Console.In.ReadToEnd();
        YSTMain main = new YSTMain();
        string result;
        int code = args[0] == "wxpay" ? main.YSTWeixinPay(request, out result)
            : args[0] == "alipay" ? main.YSTAliPay(request, out result)
            : main.YSTUnitivePay(request, out result);
        Console.WriteLine("return code: " + code);
        Console.WriteLine("result: " + result);
        Console.WriteLine("isSuccess: " + main.isSuccess(result));
        return 0;
    }
}
