using System;
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;
namespace Dalravik.DB.Entity
{
    /// <summary>
    /// 支付宝
    /// </summary>
    public struct WebPayStatus
    {
        /// <summary>
        /// 交易成功
        /// </summary>
        public const string Success = "S";
        /// <summary>
        /// 交易失败
        /// </summary>
        public const string Fail = "F";
        /// <summary>
        /// 银行等待处理 到支付宝快捷支付请求方的页面
        /// </summary>
        public const string Wait = "W";
    }
    /// <summary>
    /// 订单
    /// </summary>
    public class Order : EntityBase
    {

        /// <summary>
        /// Key form "OrderID:{0}", so order 1001 yields "OrderID:1001". The table is named
        /// "Orders", which differs from the class name.
        /// </summary>
        private const string KeyStruct = "OrderID:{0}";
        public override string Key
        {
            get { return string.Format(KeyStruct, OrderID); }

        }
        internal override string Table
        {
            get { return "Orders"; }
        }


        /// <summary>
        /// 订单ID
        /// </summary>
        public int OrderID { get; set; }

        /// <summary>
        /// 下订单用户ID
        /// </summary>
        public int OrderUser { get; set; }

        /// <summary>
        /// 订单处理状态
        /// </summary>
        public byte OrderStatus { get; set; }

        /// <summary>
        /// 订单类型 1普通订单 2 买一送一订单 3团购订单 4特价订单 5热卖促销 6 TGO 7手机商城 8 商品组合 9 订单组合
        /// </summary>
        public byte OrderType { get; set; }

        /// <summary>
        /// 付款方式 1网上支付 2货到付款
        /// </summary>
        public byte PaymentType { get; set; }

        /// <summary>
        /// 下订单时间
        /// </summary>
        public DateTime OrderTime { get; set; }

        /// <summary>
        /// 商家确认时间
        /// </summary>
        public DateTime? ConfirmTime { get; set; }
        /// <summary>
        /// 系统自动审核时间
        /// </summary>
        public DateTime? SystemConfirmTime { get; set; }


        /// <summary>
        /// 发货时间
        /// </summary>
        public DateTime? DeliverTime { get; set; }

        /// <summary>
        /// 订单支付状态
        /// </summary>
        public byte PaymentStatus { get; set; }

        /// <summary>
        /// 订单总金额：到第三方付款网站的金额
        /// </summary>
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// 订单实付金额(商品标品总金额＋运费－用户账户余额)
        /// </summary>
        public decimal PayAmount { get; set; }

        /// <summary>
        /// 支付使用的账户余额
        /// </summary>
        public decimal UsedBalance { get; set; }

        /// <summary>
        /// 用户收货地址
        /// </summary>
        public int UserAddress { get; set; }

        /// <summary>
        /// 运送公司ID
        /// </summary>
        public byte DeliverID { get; set; }

        /// <summary>
        /// 运费（订单实际收取的运费，添加时计算可能更改）
        /// </summary>
        public decimal DeliverAmount { get; set; }

        /// <summary>
        /// 商品配送状态
        /// </summary>
        public byte DeliverStatus { get; set; }

        /// <summary>
        /// 配送的总重量[KG]
        /// </summary>
        public decimal TotalWeight { get; set; }
        /// <summary>
        /// 订单请求时间 确保对用户近几次订单的合理  防止注册用户大量订单请求
        /// </summary>
        public string RequestTime { get; set; }
        /// <summary>
        /// 订单请求内容  确保对用户近几次订单的合理
        /// </summary>
        public string RequestContent { get; set; }
        /// <summary>
        /// 订单使用积分
        /// </summary>
        public int OrderSocre { get; set; }
        /// <summary>
        /// 前台确认订单时是否显示价格  当订单时货到付款时 隐藏价格
        /// </summary>
        public bool ShowPrice { get; set; }
        /// <summary>
        /// 指定仓库
        /// </summary>
        public short WareHouse { get; set; }

        /// <summary>
        /// All money fields default to 0 when null, so a zero PayAmount cannot be told apart from a
        /// missing one.
        /// </summary>
        protected override void Refactoring(SqlDataReader reader)
        {
            OrderID = SafeDBValue.GetSafeValue<int>(reader, "OrderID");
            OrderUser = SafeDBValue.GetSafeValue<int>(reader, "OrderUser");
            OrderStatus = SafeDBValue.GetSafeValue<byte>(reader, "OrderStatus");
            PaymentType = SafeDBValue.GetSafeValue<byte>(reader, "PaymentType");
            OrderTime = SafeDBValue.GetSafeValue<DateTime>(reader, "OrderTime");
            // These nullable times get DateTime.MinValue as the fallback, so a missing confirm,
            // system confirm or deliver time shows up as MinValue rather than null; checks must
            // compare against MinValue.
            ConfirmTime = SafeDBValue.GetSafeValue<DateTime>(reader, "ConfirmTime",default(DateTime));
            SystemConfirmTime = SafeDBValue.GetSafeValue<DateTime>(reader, "SystemConfirmTime", default(DateTime));
            DeliverTime = SafeDBValue.GetSafeValue<DateTime>(reader, "DeliverTime", default(DateTime));
            PaymentStatus = SafeDBValue.GetSafeValue<byte>(reader, "PaymentStatus");
            TotalAmount = SafeDBValue.GetSafeValue<decimal>(reader, "TotalAmount");
            PayAmount = SafeDBValue.GetSafeValue<decimal>(reader, "PayAmount");
            UsedBalance = SafeDBValue.GetSafeValue<decimal>(reader, "UsedBalance");
            UserAddress = SafeDBValue.GetSafeValue<int>(reader, "UserAddress");
            DeliverID = SafeDBValue.GetSafeValue<byte>(reader, "DeliverID");
            DeliverAmount = SafeDBValue.GetSafeValue<decimal>(reader, "DeliverAmount");
            DeliverStatus = SafeDBValue.GetSafeValue<byte>(reader, "DeliverStatus");
            TotalWeight = SafeDBValue.GetSafeValue<decimal>(reader, "TotalWeight");
            // RequestTime is read without an explicit fallback, unlike RequestContent, which
            // passes null so an empty value stays null.
            RequestTime = SafeDBValue.GetSafeValue<string>(reader, "RequestTime");
            RequestContent = SafeDBValue.GetSafeValue<string>(reader, "RequestContent", (string)null);
            OrderSocre = SafeDBValue.GetSafeValue<int>(reader, "OrderSocre");
            ShowPrice = SafeDBValue.GetSafeValue<bool>(reader, "ShowPrice");
            // OrderType is read after the other fields; the column order in the query does not
            // matter, since every field is read by name.
            OrderType = SafeDBValue.GetSafeValue<byte>(reader, "OrderType");
            // WareHouse is a short and defaults to 0 when the column is null.
            WareHouse = SafeDBValue.GetSafeValue<short>(reader, "WareHouse");
        }
    }

    /// <summary>
    /// 订单状态
    /// </summary>
    public enum OrderStatusCode : byte
    {
        /// <summary>
        /// 完成
        /// </summary>
        Finish = 5
    }

    /// <summary>
    /// 评论的Status分准备：1 结束
    /// </summary>
    public struct CommentStatusStruct
    {
        /// <summary>
        /// 非法咨询
        /// </summary>
        public const int IsNotComment = 0;
        /// <summary>
        /// 显示咨询
        /// </summary>
        public const int IsComment = 1;
    }

    /// <summary>
    /// 邮件发送等级
    /// </summary>
    public struct MailToSendStruct
    {
        /// <summary>
        /// 注册邮件
        /// </summary>
        public const string MailFormartRegister = "1000";
        /// <summary>
        /// 确认订单
        /// </summary>
        public const string MailFomartOrder = "2000";
        /// <summary>
        /// 账户激活
        /// </summary>
        public const string MailUserActivation = "1001";
    }

    /// <summary>
    /// 将当前结果集内的每一个元素转换为指定的数据类型
    /// </summary>
    /// <typeparam name="TCur"></typeparam>
    /// <typeparam name="TReturn"></typeparam>
    /// <param name="current"></param>
    /// <returns></returns>
    public delegate TReturn RefHandler<TCur, TReturn>(TCur current);
}
