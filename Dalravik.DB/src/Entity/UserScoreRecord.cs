/*
 * Maps one score-change record of a user into an object: CreateEntity runs Refactoring to fill the
 * protected-set properties from the reader, and Key identifies the record by UserScoreRecordID
 * alone.
 */
using System;
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Entity
{
    /// <summary>
    /// 用户积分记录
    /// </summary>
    public class UserScoreRecord : EntityBase
    {
        /// <summary>
        /// UserScoreRecordID 77 gives "UserScoreRecordID:77".
        /// </summary>
        private const string KeyStruct = "UserScoreRecordID:{0}";
        public override string Key
        {
            get { return string.Format(KeyStruct, UserScoreRecordID); }
        }

        internal override string Table
        {
            get { return "UserScoreRecord"; }
        }


        /// <summary>
        /// 记录ID
        /// </summary>
        public int UserScoreRecordID { get; protected set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public int UserID { get; protected set; }
        /// <summary>
        /// 本次积分
        /// </summary>
        public decimal Score { get; protected set; }
        /// <summary>
        /// 初始积分
        /// </summary>
        public decimal IniScore { get; protected set; }
        /// <summary>
        /// 之后积分
        /// </summary>
        public decimal AfterScore { get; protected set; }
        /// <summary>
        /// 1=增加2减少积分
        /// </summary>
        public byte RecordType { get; protected set; }
        /// <summary>
        /// 记录时间
        /// </summary>
        public DateTime RecordTime { get; protected set; }

        /// <summary>
        /// Declared nullable, though Refactoring fills it from an int read.
        /// </summary>
        public int? OrderID { get; protected set; }

        public string TypeName { get; protected set; }

        /// <summary>
        /// Reads nine columns by name, including TypeName, so any query used with this entity must
        /// return all of them under these names.
        /// </summary>
        protected override void Refactoring(SqlDataReader reader)
        {
            this.UserScoreRecordID = SafeDBValue.GetSafeValue<int>(reader, "UserScoreRecordID");
            this.UserID = SafeDBValue.GetSafeValue<int>(reader, "UserID");
            // Score, IniScore and AfterScore are each read as stored; nothing here checks that
            // they agree, for example that IniScore 100 plus Score 20 matches an AfterScore of
            // 120.
            this.Score = SafeDBValue.GetSafeValue<decimal>(reader, "Score");
            this.IniScore = SafeDBValue.GetSafeValue<decimal>(reader, "IniScore");
            this.AfterScore = SafeDBValue.GetSafeValue<decimal>(reader, "AfterScore");
            this.RecordType = SafeDBValue.GetSafeValue<byte>(reader, "RecordType");
            this.RecordTime = SafeDBValue.GetSafeValue<DateTime>(reader, "RecordTime");
            // OrderID is read as plain int with fallback 0 and lifted to int?, and TypeName gets
            // an explicit null fallback.
            this.OrderID = SafeDBValue.GetSafeValue<int>(reader, "OrderID", 0);
            this.TypeName = SafeDBValue.GetSafeValue<string>(reader, "TypeName", (string)null);
        }
    }
}
