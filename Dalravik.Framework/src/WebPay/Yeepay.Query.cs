using System;
using System.Web;

namespace Dalravik.Framework.WebPay
{
    public partial class Yeepay
    {
        //查询支付交易状态: not offered, as SPDB and ApiWebPay
        public bool QueryStatus(HttpRequest httpRequest)
        {
            throw new NotSupportedException();
        }
    }
}
