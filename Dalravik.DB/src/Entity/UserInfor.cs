/*
 * Carries one front-end user row: id, email, nickname, optional sex, birthday and referrer,
 * balance, points, account type and activation flag. Refactoring reads each column by name into
 * protected-set properties. Key produces an identity such as "UserID:1001", and Table names the
 * UserInfor table.
 */
using System;
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Entity
{
    /// <summary>
    /// 前台用户信息
    /// </summary>
    public class UserInfor:EntityBase
    {

        private const string KeyStruct = "UserID:{0}";
        public override string Key
        {
            // The key uses only UserID; email and nickname play no part in identity.
            get { return string.Format(KeyStruct, UserID); }

        }
        internal override string Table
        {
            get { return "UserInfor"; }
        }

        /// <summary>
        /// 会员账户
        /// </summary>
        public int UserID { get; protected set; }

        /// <summary>
        /// 会员Email
        /// </summary>
        public string UserEmail { get; protected set; }

        /// <summary>
        /// 会员昵称
        /// </summary>
        public string UserName { get; protected set; }
        /// <summary>
        /// 性别(1男,0女)
        /// </summary>
        public bool? Sex { get; protected set; }
        /// <summary>
        /// 生日
        /// </summary>
        public DateTime? Birthday { get; protected set; }
        /// <summary>
        /// 推荐人
        /// </summary>
        public int? RecommendUser { get;protected set; }

        /// <summary>
        /// 可用预存款余额
        /// </summary>
        public decimal Balance { get; protected set; }


        /// <summary>
        /// 当前积分
        /// </summary>
        public decimal CurrSocer { get; protected set; }

        /// <summary>
        /// 账户类型：1普通帐户 2 支付宝 3 手机
        /// </summary>
        public byte UserType { get; protected set; }

        /// <summary>
        /// 账户是否激活
        /// </summary>
        public bool IsActivation { get; protected set; }


        /// <summary>
        /// Seven columns use the two-argument read. The three nullable properties (Sex, Birthday,
        /// RecommendUser) are read with an extra value: false, default(DateTime), which is
        /// DateTime.MinValue, and 0.
        /// </summary>
        protected override void Refactoring(SqlDataReader reader )
        {
            UserID = SafeDBValue.GetSafeValue<int>(reader, "UserID");
            UserEmail = SafeDBValue.GetSafeValue<string>(reader, "UserEmail");
            UserName = SafeDBValue.GetSafeValue<string>(reader, "UserName");
            // Sex is a bool? whose read passes false as its extra value; per the property comment,
            // true stands for male.
            Sex = SafeDBValue.GetSafeValue<bool>(reader, "Sex",false);
            Birthday = SafeDBValue.GetSafeValue<DateTime>(reader, "Birthday", default(DateTime));
            RecommendUser = SafeDBValue.GetSafeValue<int>(reader, "RecommendUser",0);
            Balance = SafeDBValue.GetSafeValue<decimal>(reader, "Balance");
            // Points are kept as decimal, like Balance, so a fractional value from the column is
            // kept as it is.
            CurrSocer = SafeDBValue.GetSafeValue<decimal>(reader, "CurrSocer");
            UserType = SafeDBValue.GetSafeValue<byte>(reader, "UserType");
            IsActivation = SafeDBValue.GetSafeValue<bool>(reader, "IsActivation");
        }
    }
}
