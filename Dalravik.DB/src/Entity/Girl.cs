/*
 * Holds one contestant record read from the BeautyContestUser table, whose name differs from the
 * class name. Key is built from BeautyID, and Refactoring copies every column of a SqlDataReader
 * row into the property of the same name. The properties have public setters, so callers can
 * change a loaded object; Key is computed on each read, so assigning a new BeautyID changes the
 * key as well.
 */
using System;
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Entity
{
    /// <summary>
    /// 业务单据美女实体类
    /// </summary>
    public class Girl : EntityBase
    {
        #region 属性

        /// <summary>
        /// 对象键结构模式
        /// </summary>
        private const string KeyStruct = "BeautyID:{0}";

        /// <summary>
        /// 对象约束条件
        /// </summary>
        public override string Key
        {
            // With BeautyID 3 the key is "BeautyID:3".
            get { return string.Format(KeyStruct, BeautyID); }
        }

        /// <summary>
        /// 数据表
        /// </summary>
        internal override string Table
        {
            // Queries for this entity must target BeautyContestUser; a table named after the class
            // is never used here.
            get { return "BeautyContestUser"; }
        }

        public int BeautyID
        {
            get; set;
        }

        public string UserName
        {
            get; set;
        }

        public bool Sex
        {
            get; set;
        }

        public byte Age
        {
            get; set;
        }

        public string Education
        {
            get; set;
        }

        public string Occupation
        {
            get; set;
        }

        public string Nation
        {
            get; set;
        }

        public string City
        {
            get; set;
        }

        public string Constellation
        {
            get; set;
        }

        public string Hobby
        {
            get; set;
        }

        public string ActivityContent
        {
            get; set;
        }

        public byte PicNum
        {
            get; set;
        }

        public string RealName
        {
            get; set;
        }

        public DateTime BirthDate
        {
            get; set;
        }

        public string IDCard
        {
            get; set;
        }

        public string Birthplace
        {
            get; set;
        }

        public string Company
        {
            get; set;
        }

        public string HomeAddress
        {
            get; set;
        }

        public string Mobile
        {
            get; set;
        }

        public string Telephone
        {
            get; set;
        }

        /// <summary>
        /// 邮箱
        /// </summary>
        public string EMail
        {
            get; set;
        }

        public string QQ
        {
            get; set;
        }

        /// <summary>
        /// 总票数
        /// </summary>
        public int VoteNum
        {
            get; set;
        }

        public int OrderID
        {
            get; set;
        }

        public int CurrRank
        {
            get; set;
        }
        #endregion


        #region 公有方法

        /// <summary>
        /// All twenty-five columns read here must be present in the result under these exact names,
        /// since each is looked up by name. Only Nation, Birthplace, Company, Mobile and QQ pass a
        /// null string as third argument; the other string columns use the two-argument call.
        /// </summary>
        protected override void Refactoring(SqlDataReader reader)
        {
            BeautyID = SafeDBValue.GetSafeValue<int>(reader, "BeautyID");
            UserName = SafeDBValue.GetSafeValue<string>(reader, "UserName");
            // Sex is read as a bool and Age and PicNum as byte, so the column types must convert
            // to those .NET types.
            Sex = SafeDBValue.GetSafeValue<bool>(reader, "Sex");
            Age = SafeDBValue.GetSafeValue<byte>(reader, "Age");
            Education = SafeDBValue.GetSafeValue<string>(reader, "Education");
            Occupation = SafeDBValue.GetSafeValue<string>(reader, "Occupation");
            Nation = SafeDBValue.GetSafeValue<string>(reader, "Nation", (string)null);
            City = SafeDBValue.GetSafeValue<string>(reader, "City");
            Constellation = SafeDBValue.GetSafeValue<string>(reader, "Constellation");
            Hobby = SafeDBValue.GetSafeValue<string>(reader, "Hobby");
            ActivityContent = SafeDBValue.GetSafeValue<string>(reader, "ActivityContent");
            PicNum = SafeDBValue.GetSafeValue<byte>(reader, "PicNum");
            RealName = SafeDBValue.GetSafeValue<string>(reader, "RealName");
            // BirthDate is a non-nullable DateTime read without a fallback argument, unlike
            // UpdateTime in Category.
            BirthDate = SafeDBValue.GetSafeValue<DateTime>(reader, "BirthDate");
            IDCard = SafeDBValue.GetSafeValue<string>(reader, "IDCard");
            Birthplace = SafeDBValue.GetSafeValue<string>(reader, "Birthplace", (string)null);
            Company = SafeDBValue.GetSafeValue<string>(reader, "Company", (string)null);
            HomeAddress = SafeDBValue.GetSafeValue<string>(reader, "HomeAddress");
            Mobile = SafeDBValue.GetSafeValue<string>(reader, "Mobile", (string)null);
            Telephone = SafeDBValue.GetSafeValue<string>(reader, "Telephone");
            EMail = SafeDBValue.GetSafeValue<string>(reader, "EMail");
            QQ = SafeDBValue.GetSafeValue<string>(reader, "QQ", (string)null);
            // VoteNum, OrderID and CurrRank are copied straight from the row; nothing in this
            // class computes, sums or ranks them.
            VoteNum = SafeDBValue.GetSafeValue<int>(reader, "VoteNum");
            OrderID = SafeDBValue.GetSafeValue<int>(reader, "OrderID");
            CurrRank = SafeDBValue.GetSafeValue<int>(reader, "CurrRank");
        }
        #endregion
    }
}
