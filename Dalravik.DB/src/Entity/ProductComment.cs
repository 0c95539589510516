/*
 * Maps one comment row for a product into an object: CreateEntity runs Refactoring to fill the
 * public properties from the reader, and Key identifies the comment by commentID alone. Besides
 * the comment fields, Refactoring also reads UserName and CurrSocer, so any query used with this
 * entity must return those column names too.
 */
using System;
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;


namespace Dalravik.DB.Entity
{
    /// <summary>
    /// 评论表
    /// </summary>
    public class ProductComment : EntityBase
    {
        /// <summary>
        /// commentID 18 gives "commentID:18".
        /// </summary>
        private const string KeyStruct = "commentID:{0}";
        public override string Key
        {
            get { return string.Format(KeyStruct, commentID); }
        }

        internal override string Table
        {
            get { return "ProductComment"; }
        }
        /// <summary>
        /// 列1
        /// </summary>
        public int commentID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public int ProductID { get; set; }

        /// <summary>
        /// RankRate, CommentState and Average are bytes, so these properties hold values from 0 to
        /// 255.
        /// </summary>
        public byte RankRate { get; set; }
        public string CommentTitle { get; set; }
        public string CommentContent { get; set; }
        public int UserID { get; set; }
        public DateTime CommentDate { get; set; }
        public int ReplyID { get; set; }
        public byte CommentState { get; set; }
        public byte Average { get; set; }
        public string UserName { get; set; }
        public decimal CurrSocer { get; set; }

        /// <summary>
        /// Every column is read by name, so the order of columns in the result set does not matter.
        /// </summary>
        protected override void Refactoring(SqlDataReader reader)
        {
            this.commentID = SafeDBValue.GetSafeValue<int>(reader, "commentID");
            this.ProductID = SafeDBValue.GetSafeValue<int>(reader, "ProductID");
            this.RankRate = SafeDBValue.GetSafeValue<byte>(reader, "RankRate");
            this.CommentTitle = SafeDBValue.GetSafeValue<string>(reader, "CommentTitle");
            this.CommentContent = SafeDBValue.GetSafeValue<string>(reader, "CommentContent");
            this.UserID = SafeDBValue.GetSafeValue<int>(reader, "UserID");
            this.CommentDate = SafeDBValue.GetSafeValue<DateTime>(reader, "CommentDate");
            this.ReplyID = SafeDBValue.GetSafeValue<int>(reader, "ReplyID");
            this.CommentState = SafeDBValue.GetSafeValue<byte>(reader, "CommentState");
            this.Average = SafeDBValue.GetSafeValue<byte>(reader, "Average");

            // CurrSocer is the only read here that passes a fallback, the int literal 0, which
            // converts implicitly to decimal zero.
            this.CurrSocer = SafeDBValue.GetSafeValue<decimal>(reader, "CurrSocer", 0);

            this.UserName = SafeDBValue.GetSafeValue<string>(reader, "UserName");
        }
    }
}
