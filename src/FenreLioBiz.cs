/*
 * Routes one XML request to a payment server and writes the outcome into a StringBuilder.
 * FenreLioAPI logs the request with passwords masked and reads request_type, account and password
 * by plain tag search. It derives a DSN from account and password and packs it, the account, the
 * channel type and the raw XML into a Context. One handler per request kind then deserializes the
 * posted XML into a protocol object, overwrites its DSN and account, builds an encrypted envelope
 * with RequestBuilder and posts it. The pay and refund handlers poll with query requests when the
 * first answer is not final, and any exception a handler throws ends in FenreLioAPI's catch.
 */
using com.sprite.fenrelio.wpay.protocol;
using com.sprite.fenrelio.data;
using com.sprite.fenrelio.helper;
using com.sprite.fenrelio.oxm;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using belmerio.sprite.fenrelio.data;

namespace com.sprite.fenrelio
{
    /// <summary>
    /// Holds no fields: each call keeps its state in its own Context and in the ret buffer the
    /// caller passes in.
    /// </summary>
    class FenreLioBiz
    {
        /**
     * 支付接口（统一处理）
     * @param type 渠道类型
     * @param postXml 请求xml
     * @return 处理结果
     */
        public static int FenreLioAPI(int type, String postXml, StringBuilder ret)
        {
            // Returns 1 only when a handler reports success and 0 otherwise. On every path ret
            // receives either server response XML or a putResult error block.
            try
            {
                // The non-greedy Singleline pattern masks the text of each password element before
                // logging, even across line breaks; the ?? "" keeps a null input from throwing
                // here before the blank check below.
                LogHelper.Info(typeof(YSTMain), "收到请求数据：" + Regex.Replace(postXml ?? "", "<password>.*?</password>", "<password>******</password>", RegexOptions.Singleline));
                if (StringUtils.isBlank(postXml))
                {
                    StringUtils.putResult(ret, "E00000", "传入数据为空");
                    return 0;
                }

                // Tags are matched by exact text, so an element written with attributes or a
                // namespace prefix reads as ""; a missing request_type matches no group and falls
                // to the unknown-type branch.
                String requestType = StringUtils.extractXmlNode(postXml, "request_type");
                String account = StringUtils.extractXmlNode(postXml, "account");
                String password = StringUtils.extractXmlNode(postXml, "password");
                // A blank or absent password is replaced by the configured DEFAULT_PWD, and only
                // the DSN computed from it travels on to the handlers; the password itself is not
                // put in the Context.
                if (StringUtils.isBlank(password))
                {
                    password = ClientData.Instance.DEFAULT_PWD;
                }
                String dsn = DataHelper.CalDeviceSN(account, password);

                // The handlers read everything from this Context; the account and DSN set here
                // overwrite the account and dsn elements they deserialize from PostXml.
                Context context = new Context();
                context.Account = account;
                context.DSN = dsn;
                context.PostXml = postXml;
                context.Type = type;
                // Each group lists three request_type names that all reach the same handler; which
                // server is called depends on type, not on which of the names was sent.
                if (StringUtils.equalsWithAny(requestType, "scan_pay_request", "alipay_scan_pay_request", "unitive_pay_request"))
                {
                    return scanPay(context, ret);
                }
                else if (StringUtils.equalsWithAny(requestType, "query_pay_request", "alipay_query_pay_request", "unitive_query_pay_request"))
                {
                    return queryPay(context, ret);
                }
                else if (StringUtils.equalsWithAny(requestType, "refund_fee_request", "alipay_refund_fee_request", "unitive_refund_request"))
                {
                    return refund(context, ret);
                }
                else if (StringUtils.equalsWithAny(requestType, "query_refund_request", "alipay_query_refund_request", "unitive_query_refund_request"))
                {
                    return queryRefund(context, ret);
                }
                else if (StringUtils.equalsWithAny(requestType, "unitive_native_pay_request"))
                {
                    return nativePay(context, ret);
                }
                else if (StringUtils.equalsWithAny(requestType, "unitive_native_query_pay_request"))
                {
                    return nativeQueryPay(context, ret);
                }
                else
                {
                    StringUtils.putResult(ret, "E00000", "未知的请求类型");
                    return 0;
                }
            }
            catch (Exception ex)
            {
                // Any exception from a handler arrives here and becomes the same E00000 error with
                // return 0; the detail goes only to the log.
                LogHelper.Error(typeof(YSTMain), ex);
                StringUtils.putResult(ret, "E00000", "系统处理未知异常，请检查日志文件");
                return 0;
            }
        }

        /// <summary>
        /// Sends a scan pay and decides on the first response: result N returns 0, status S returns
        /// 1, and any other status except W returns 0, each with the response appended to ret.
        /// Status W, or any ClientException during the post, switches to polling with pay queries
        /// instead.
        /// </summary>
        private static int scanPay(Context context, StringBuilder ret)
        {
            try
            {
                ScanpayRequest request = XmlSerializerUtils.Deserialize<ScanpayRequest>(typeof(ScanpayRequest), context.PostXml);
                // The posted req_seq is kept as is, unlike in the query handlers; polling later
                // copies it into ori_seq.
                request.DSN = context.DSN;
                request.Account = context.Account;
                // Built outside the inner try: an encryption error, raised as ClientException,
                // goes straight to FenreLioAPI's catch rather than into polling.
                String req_data = RequestBuilder.BuildRequest(request);
                Boolean timeout = false;
                try
                {
                    //正常调用支付接口
                    String response = HttpRequest.postHttpRequest(request.DSN, context.Type, req_data);
                    String result = StringUtils.extractXmlNode(response, "result");
                    String status = StringUtils.extractXmlNode(response, "status");
                    // Result N counts as a definite failure whatever status says. A missing result
                    // or status element reads as "", and since "" is neither W nor S, the response
                    // is appended and 0 is returned.
                    if (StringUtils.equals(result, "N"))
                    {
                        ret.Append(response);
                        return 0;
                    }
                    else
                    {
                        // W means the pay is not final yet. Nothing is appended here, so ret stays
                        // empty until polling writes to it.
                        if (StringUtils.equals(status, "W"))
                        {
                            timeout = true;
                        }
                        else
                        {
                            ret.Append(response);
                            if (StringUtils.equals(status, "S"))
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    }

                }
                catch (ClientException e)
                {
                    // Every ClientException code from the post, not only network errors, is
                    // handled like status W and leads to polling.
                    LogHelper.Error(typeof(FenreLioBiz), e);
                    timeout = true;
                }

                // Polling: each round sends a fresh pay query that refers to the original pay, for
                // up to RETRY rounds with RETRY_DELAY between them.
                if (timeout == true)
                {
                    //支付交易超时，重试
                    QuerypayRequest qryReq = new QuerypayRequest();
                    // The query request_type follows the channel type. For a type that matches
                    // none of the three, RequestType stays null and the envelope carries an empty
                    // request_type element.
                    if (context.Type == SERVER.WXPAY)
                    {
                        qryReq.RequestType = "query_pay_request";
                    }
                    else if (context.Type == SERVER.ALIPAY)
                    {
                        qryReq.RequestType = "alipay_query_pay_request";
                    }
                    else if (context.Type == SERVER.UNITIVE)
                    {
                        qryReq.RequestType = "unitive_query_pay_request";
                    }
                    qryReq.DSN = request.DSN;
                    // Links the query to the pay through the pay's req_seq and repeats its
                    // auth_code.
                    qryReq.OriginalRequestSequence = request.RequestSequence;
                    qryReq.AuthCode = request.AuthCode;
                    // Example: with RETRY 3 and every query answering W, three queries are sent,
                    // each followed by a sleep, and then the timeout message is written and 0
                    // returned. With RETRY 0 or less, no query is sent and the message is written
                    // at once.
                    for (int i = 0; i < ClientData.Instance.RETRY; i++)
                    {
                        LogHelper.Debug(typeof(FenreLioBiz), "支付自动查询第" + (i + 1) + "次");
                        // Each round sends a newly generated req_seq rather than reusing the
                        // previous one.
                        qryReq.RequestSequence = DataHelper.GenRnd20LenStr();
                        int retry;
                        try
                        {
                            retry = retryScanPay(context.Type, qryReq, ret);
                        }
                        catch (ClientException e) when (e.Code() == ClientException.NETWORK_EXCEPTION)
                        {
                            //查询也超时，继续查询
                            LogHelper.Error(typeof(FenreLioBiz), e);
                            // Only a network-coded ClientException counts as one more pending
                            // round; any other exception from the query leaves the loop and ends
                            // in FenreLioAPI's catch.
                            retry = 2;
                        }
                        // retryScanPay returns 2 only for status W, so any other value is final
                        // and its response is already in ret.
                        if (retry != 2)
                        {
                            //明确返回支付结果，则退出
                            return retry;
                        }
                        else
                        {
                            // The sleep also follows the last round, which adds one delay before
                            // the timeout message.
                            Thread.Sleep(ClientData.Instance.RETRY_DELAY);
                            continue;
                        }
                    }
                    StringUtils.putResult(ret, "E00000", "用户超时未支付");
                    return 0;
                }
                else
                {
                    //其它原因的失败，返回错误
                    StringUtils.putResult(ret, "E00000", "支付异常，请重试");
                    return 0;
                }

            }
            catch (Exception e)
            {
                // Passes the exception up to FenreLioAPI, whose catch turns it into the generic
                // error.
                throw e;
            }
        }

        /// <summary>
        /// Sends one pay query and maps its response to scanPay's codes: 0 for result N or a final
        /// status other than S, 1 for S, and 2 for W. ret is appended only for 0 and 1. Exceptions
        /// from the post go to the caller, which treats only network ones as pending.
        /// </summary>
        private static int retryScanPay(int type, QuerypayRequest request, StringBuilder ret)
        {
            String req_data = RequestBuilder.BuildRequest(request);
            String response = HttpRequest.postHttpRequest(request.DSN, type, req_data);
            String result = StringUtils.extractXmlNode(response, "result");
            String status = StringUtils.extractXmlNode(response, "status");
            if (StringUtils.equals(result, "N"))
            {
                ret.Append(response);
                return 0;
            }
            else
            {
                if (StringUtils.equals(status, "W"))
                {
                    return 2;
                }
                else
                {
                    ret.Append(response);
                    if (StringUtils.equals(status, "S"))
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
        }

        /// <summary>
        /// Forwards a pay query and returns 1 whenever the post completes, whatever the response
        /// says, so success must be read from the result and status elements in ret. The posted
        /// req_seq is replaced by a newly generated one before the envelope is built.
        /// </summary>
        private static int queryPay(Context context, StringBuilder ret)
        {
            try
            {
                QuerypayRequest request = XmlSerializerUtils.Deserialize<QuerypayRequest>(typeof(QuerypayRequest), context.PostXml);
                request.DSN = context.DSN;
                request.Account = context.Account;
                request.RequestSequence = DataHelper.GenRnd20LenStr();

                String req_data = RequestBuilder.BuildRequest(request);
                String response = HttpRequest.postHttpRequest(request.DSN, context.Type, req_data);
                ret.Append(response);
                return 1;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Same flow as scanPay, applied to refunds. The first response decides, W or any
        /// ClientException leads to polling with refund queries, and 1 means status S.
        /// </summary>
        private static int refund(Context context, StringBuilder ret)
        {
            try
            {
                RefundRequest request = XmlSerializerUtils.Deserialize<RefundRequest>(typeof(RefundRequest), context.PostXml);
                request.DSN = context.DSN;
                request.Account = context.Account;
                String req_data = RequestBuilder.BuildRequest(request);
                Boolean timeout = false;
                try
                {
                    //正常调用退款接口
                    String response = HttpRequest.postHttpRequest(request.DSN, context.Type, req_data);
                    String result = StringUtils.extractXmlNode(response, "result");
                    String status = StringUtils.extractXmlNode(response, "status");
                    if (StringUtils.equals(result, "N"))
                    {
                        ret.Append(response);
                        return 0;
                    }
                    else
                    {
                        if (StringUtils.equals(status, "W"))
                        {
                            timeout = true;
                        }
                        else
                        {
                            ret.Append(response);
                            if (StringUtils.equals(status, "S"))
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    }

                }
                catch (ClientException e)
                {
                    LogHelper.Error(typeof(FenreLioBiz), e);
                    timeout = true;
                }

                if (timeout == true)
                {
                    //退款交易超时，重试
                    QueryRefundRequest qryReq = new QueryRefundRequest();
                    if (context.Type == SERVER.WXPAY)
                    {
                        qryReq.RequestType = "query_refund_request";
                    }
                    else if (context.Type == SERVER.ALIPAY)
                    {
                        qryReq.RequestType = "alipay_query_refund_request";
                    }
                    else if (context.Type == SERVER.UNITIVE)
                    {
                        qryReq.RequestType = "unitive_query_refund_request";
                    }
                    qryReq.DSN = request.DSN;
                    // The refund query refers to the refund through its req_seq as ori_seq and
                    // passes on its trans_seq.
                    qryReq.OriginalRequestSequence = request.RequestSequence;
                    qryReq.TransSequence = request.TransSequence;
                    for (int i = 0; i < ClientData.Instance.RETRY; i++)
                    {
                        LogHelper.Debug(typeof(FenreLioBiz), "退款自动查询第" + (i + 1) + "次");
                        qryReq.RequestSequence = DataHelper.GenRnd20LenStr();
                        int retry;
                        try
                        {
                            retry = retryRefund(context.Type, qryReq, ret);
                        }
                        catch (ClientException e) when (e.Code() == ClientException.NETWORK_EXCEPTION)
                        {
                            //查询也超时，继续查询
                            LogHelper.Error(typeof(FenreLioBiz), e);
                            retry = 2;
                        }
                        if (retry != 2)
                        {
                            return retry;
                        }
                        else
                        {
                            Thread.Sleep(ClientData.Instance.RETRY_DELAY);
                            continue;
                        }
                    }
                    // Reached after RETRY pending rounds, or at once when RETRY is 0 or less.
                    StringUtils.putResult(ret, "E00000", "退款超时，请重试");
                    return 0;
                }
                else
                {
                    //其它原因的失败，返回错误
                    StringUtils.putResult(ret, "E00000", "退款异常，请重试");
                    return 0;
                }

            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// The refund counterpart of retryScanPay, with the same 0/1/2 mapping. Code 2 (status W)
        /// appends nothing, so the loop in refund can send another query.
        /// </summary>
        private static int retryRefund(int type, QueryRefundRequest request, StringBuilder ret)
        {
            String req_data = RequestBuilder.BuildRequest(request);
            String response = HttpRequest.postHttpRequest(request.DSN, type, req_data);
            String result = StringUtils.extractXmlNode(response, "result");
            String status = StringUtils.extractXmlNode(response, "status");
            if (StringUtils.equals(result, "N"))
            {
                ret.Append(response);
                return 0;
            }
            else
            {
                if (StringUtils.equals(status, "W"))
                {
                    return 2;
                }
                else
                {
                    ret.Append(response);
                    if (StringUtils.equals(status, "S"))
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
        }

        /// <summary>
        /// Works like queryPay for refund queries: it sets a new req_seq and returns 1 whenever the
        /// post completes.
        /// </summary>
        private static int queryRefund(Context context, StringBuilder ret)
        {
            try
            {
                QueryRefundRequest request = XmlSerializerUtils.Deserialize<QueryRefundRequest>(typeof(QueryRefundRequest), context.PostXml);
                request.DSN = context.DSN;
                request.Account = context.Account;
                request.RequestSequence = DataHelper.GenRnd20LenStr();

                String req_data = RequestBuilder.BuildRequest(request);
                String response = HttpRequest.postHttpRequest(request.DSN, context.Type, req_data);
                ret.Append(response);
                return 1;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Posts a native pay once, with no status check and no polling, and keeps the posted
        /// req_seq. It returns 1 whenever the post completes, and a ClientException goes to
        /// FenreLioAPI instead of starting queries.
        /// </summary>
        private static int nativePay(Context context, StringBuilder ret)
        {
            try
            {
                ScanpayRequest request = XmlSerializerUtils.Deserialize<ScanpayRequest>(typeof(ScanpayRequest), context.PostXml);
                request.DSN = context.DSN;
                request.Account = context.Account;
                String req_data = RequestBuilder.BuildRequest(request);
                String response = HttpRequest.postHttpRequest(request.DSN, context.Type, req_data);
                ret.Append(response);
                return 1;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Follows the same steps as queryPay; only the request_type name that reaches it differs.
        /// </summary>
        private static int nativeQueryPay(Context context, StringBuilder ret)
        {
            try
            {
                QuerypayRequest request = XmlSerializerUtils.Deserialize<QuerypayRequest>(typeof(QuerypayRequest), context.PostXml);
                request.DSN = context.DSN;
                request.Account = context.Account;
                request.RequestSequence = DataHelper.GenRnd20LenStr();

                String req_data = RequestBuilder.BuildRequest(request);
                String response = HttpRequest.postHttpRequest(request.DSN, context.Type, req_data);
                ret.Append(response);
                return 1;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

    }
}
