/*
 * Represents one payment transaction row from WebPayTrans, keyed by PayTransId, for example
 * "PayTransId:1001". Refactoring reads most columns by name through SafeDBValue. The four response
 * columns are read by position, with nulls handled inline. The query that feeds this entity must
 * therefore keep those four columns at fixed ordinals.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Entity
{
    public class WebPayTrans : EntityBase
    {
        #region Entity内部定义
        /// <summary>
        /// WebPayTrans的EntityKey生成器，主键PayTransId
        /// </summary>
        private const string KeyStruct = "PayTransId:{0}"; //WebPayTrans使用

        /// <summary>
        /// 获取WebPayTrans的唯一标识，该标识用于缓存等场合。
        /// </summary>
        public override string Key
        {
            // The key leaves out OrderId, so several transactions for one order each get their own
            // key.
            get { return string.Format(KeyStruct, this.PayTransId); }
        }

        /// <summary>
        /// 类Table的名称。
        /// </summary>
        internal override string Table
        {
            get { return "WebPayTrans"; }
        }
        #endregion


        /// <summary>
        /// 获取订单编号.
        /// </summary>
        public int OrderId { get; set; }
        /// <summary>
        /// 支付流水号
        /// </summary>
        public string PaymentId { get; set; }
        /// <summary>
        /// 获取交易流水编号.
        /// </summary>
        public int PayTransId { get; set; }
        /// <summary>
        /// 获取商户订单中的支付方式编号.
        /// </summary>
        public int PaymentTypeId { get; set; }
        /// <summary>
        /// 获取支付请求的日期.
        /// </summary>
        public DateTime RequestTime { get; set; }
        /// <summary>
        /// 获取商户订单中的支付金额.
        /// </summary>
        public decimal RequestAmount { get; set; }
        /// <summary>
        /// 获取支付结果返回的日期.
        /// </summary>
        public DateTime ResponseTime { get; set; }
        /// <summary>
        /// 获取支付应答中的支付金额（单位:分）.
        /// </summary>
        public decimal ResponseAmout { get; set; }
        /// <summary>
        /// 获取银行流水号，该流水号由银行提供.
        /// </summary>
        public string BankTranSerialNum { get; set; }
        /// <summary>
        /// 银行返回的详细信息.
        /// </summary>
        public string BankMessage { get; set; }
        /// <summary>
        /// 订单支付状态：三种状态 ： unpay 未支付  payok 支付成功 payfail 支付失败.
        /// </summary>
        public string Status { get; set; }

        protected override void Refactoring(SqlDataReader reader)
        {
            this.OrderId = SafeDBValue.GetSafeValue<int>(reader, "OrderId");
            this.PaymentId = SafeDBValue.GetSafeValue<string>(reader, "PaymentId");
            this.PayTransId = SafeDBValue.GetSafeValue<int>(reader, "PayTransId");
            // PaymentTypeId is read as a byte and widened into the int property.
            this.PaymentTypeId = SafeDBValue.GetSafeValue<byte>(reader, "PaymentTypeId");
            this.RequestTime = SafeDBValue.GetSafeValue<DateTime>(reader, "RequestTime");
            this.RequestAmount = SafeDBValue.GetSafeValue<decimal>(reader, "RequestAmount");
            // The result set must have ResponseTime at ordinal 6, ResponseAmout at 7,
            // BankTranSerialNum at 8 and BankMessage at 9. A missing response leaves
            // DateTime.MinValue, 0 and empty strings rather than null.
            this.ResponseTime = reader.IsDBNull(6) ? DateTime.MinValue : reader.GetDateTime(6);
            this.ResponseAmout = reader.IsDBNull(7) ? 0 : reader.GetDecimal(7);
            this.BankTranSerialNum = reader.IsDBNull(8) ? "" : reader.GetString(8);
            this.BankMessage = reader.IsDBNull(9) ? "" : reader.GetString(9);
            // Status is read without a default. The values listed on the property are not checked
            // here.
            this.Status = SafeDBValue.GetSafeValue<string>(reader, "Status");
 
        }
    }
}
