/*
 * Builds the HTML payment form for a bank gateway. It allocates a payment transaction ID, records
 * it against the order, then uses a COM client loaded from a merchant configuration file to obtain
 * the merchant ID, a signature and the form's action URL. All request fields are then written as
 * hidden inputs in a single formatted string.
 */
using System;
using System.Web;
using Dalravik.DB.Service;
using Dalravik.Framework.BizModule;
using Dalravik.DB.Entity;
using B2CCLIENTCOMCTRLLib;
using System.Runtime.InteropServices;
namespace Dalravik.Framework.WebPay
{
    public partial class BOCC : IWebPay
    {
        #region IWebPay 成员

        public string GetRquest(int orderId, decimal payAmount)
        {
            // The record is written before the form is built, so the transaction ID sent as
            // orderid can later be mapped back to the order.
            int payTransId = IdService.GetWebPayTransID();
            CommWebPayModule.InserNewWebPayRecord(orderId, payTransId);
            #region 数据组装.
            string interfaceVersion = "1.0.0.0";//接口版本号　
            string orderid = payTransId.ToString();//PayTransId, which DealWithReturn looks up
            string orderDate, orderTime;
            // Date and time are formatted separately from the web server's local clock.
            orderDate = DateTime.Now.ToString("yyyyMMdd");
            orderTime = DateTime.Now.ToString("HHmmss");
            string tranType = "0";//交易类型 0-消费 1-预授权 2-预授权完成 3-退款 4-余额查询
            // Always two decimals, so 12.5 becomes "12.50".
            string amount = payAmount.ToString("0.00");   //交易金额 单位为元 精确到2位小数
            string curType = "CNY";//CNY-人民币
            // The description and memo show the real order ID, while the orderid field carries the
            // transaction ID.
            string orderContent = "订单编号：" + orderId;//订单描述
            string orderMono = "订单编号：" + orderId;//订单附言
            string phdFlag = "0"; //公众用户类型 0：、1：农行借记卡用户 2：所有公众用户（农行和非农行）
            string notifyType = "2";//通知方式 0-URL页面通知 1-文件通知 2-服务器通知 3-无通知
            string merURL = "http://127.0.0.1/dalravikweb/NetPay/BoccReturn.aspx";
            string goodsURL = "";
            string jumpSeconds = "";
            string payBatchNo = "";
            string proxyMerName = "";
            string proxyMerType = "";
            string proxyMerCredentials = "";
            string netType = "0"; //0：internet 1:手机
            string issBankNo = "0";////银行代码，空缺时网关补齐
            #region 签名
            B2CClientCOMClass Client = new B2CClientCOMClass();
            //导入商户公私钥证书, path为传入文件地址名称
            Client.Initialize(@"C:\bocomm\ini\B2CMerchant.xml");
            // The merchant ID is read from the configuration loaded by Initialize, so Initialize
            // must run first.
            string merID = Client.GetMerchantID();
            string merSignTmp = "123";
            string strToSign = merSignTmp;
            //获取签名数据、支付指令
            string merSignMsg = Client.Sign_detachsign(strToSign);
            // The action URL also comes from the client's configuration; every read from Client
            // must come before the ReleaseComObject call below, after which the COM object cannot
            // be used.
            string strOrderURL = Client.GetOrderReqURL();
            //释放平台插件资源
            Marshal.ReleaseComObject(Client);
            #endregion
            #endregion
            #region 输出测试
            // Placeholders {0} to {22} map by position to the 23 arguments after the template, so
            // adding a field means renumbering both; any literal brace added to the template must
            // be doubled.
            return string.Format(@"<form name='BoccForm' id='BoccForm' method='post' action ='{0}'>
        <input type = 'hidden' name = 'interfaceVersion' value = '{1}'/>
			<input type = 'hidden' name = 'merID' value = '{2}'/>
			<input type = 'hidden' name = 'orderid' value = '{3}'/>
			<input type = 'hidden' name = 'orderDate' value = '{4}'/>
			<input type = 'hidden' name = 'orderTime' value = '{5}'/>
			<input type = 'hidden' name = 'tranType' value = '{6}'/>
			<input type = 'hidden' name = 'amount' value = '{7}'/>
			<input type = 'hidden' name = 'curType' value = '{8}'/>
			<input type = 'hidden' name = 'orderContent' value = '{9}'/>
			<input type = 'hidden' name = 'orderMono' value = '{10}'/>
			<input type = 'hidden' name = 'phdFlag' value = '{11}'/>
			<input type = 'hidden' name = 'notifyType' value = '{12}'/>
			<input type = 'hidden' name = 'merURL' value = '{13}'/>
			<input type = 'hidden' name = 'goodsURL' value = '{14}'/>
			<input type = 'hidden' name = 'jumpSeconds' value = '{15}'/>
			<input type = 'hidden' name = 'payBatchNo' value = '{16}'/>
			<input type = 'hidden' name = 'proxyMerName' value = '{17}'/>
			<input type = 'hidden' name = 'proxyMerType' value = '{18}'/>
			<input type = 'hidden' name = 'proxyMerCredentials' value = '{19}'/>
			<input type = 'hidden' name = 'netType' value = '{20}'/>
			<input type = 'hidden' name = 'merSignMsg' value = '{21}'/>
			<input type = 'hidden' name = 'issBankNo' value = '{22}'/>
    </form><script type='text/javascript'>
        //BoccForm.submit();
    </script>", strOrderURL, interfaceVersion, merID, orderid, orderDate, orderTime,tranType
    , amount, curType, orderContent, orderMono, phdFlag, notifyType, merURL, goodsURL
    , jumpSeconds, payBatchNo, proxyMerName, proxyMerType, proxyMerCredentials, netType, merSignMsg, issBankNo);
            #endregion
        }

        #endregion
    }
}
