using System;

using Dalravik.DB.SqlGateway;
using System.Data.SqlClient;

namespace Dalravik.DB.Entity
{
	/// <summary>
	/// 文章表实体类<br /> 
	///	<br /> 
	///	代码生成时间：2010/9/6 12:24:08
	/// </summary>
	public class Article : EntityBase
	{
        /// <summary>
        /// 文章表实例的Key字符串结构
        /// </summary>
        private const string KeyStruct = "ArticleID:{0}";
        /// <summary>
        /// 文章表实例的Key,{0}=ArticleID,
        /// </summary>
        public override string Key
        {
            get
            {
                // With ArticleID 3 the key is "ArticleID:3".
                return string.Format(KeyStruct, ArticleID);
            }
        }
        /// <summary>
        /// 对应数据库中的表名
        /// </summary>
        internal override string Table
        {
            get
            {
                // Maps this entity to the Article table.
                return "Article";
            }
        }


        /// <summary>
		/// 文章编号
		/// <summary>
        public int ArticleID { get; set; }

		/// <summary>
		/// 文章标题
		/// <summary>
        public string ArticleTitle { get; set; }

		/// <summary>
		/// 文章类型编号(客户详细资料-B2B)
		/// <summary>
        public byte CategoryID { get; set; }

		/// <summary>
		/// 首页是否显示
		/// <summary>
        public bool IndexShow { get; set; }

		/// <summary>
		/// 是否突出显示
		/// <summary>
        public bool Prominent { get; set; }

		/// <summary>
		/// 文章内容
		/// <summary>
        public string ArticleContent { get; set; }

		/// <summary>
		/// 文章日期
		/// <summary>
        public DateTime PublishDate { get; set; }

		/// <summary>
		/// 链接地址
		/// <summary>
        public string LinkURL { get; set; }

		/// <summary>
		/// 排序编码
		/// <summary>
        public short OrderID { get; set; }


        /// <summary>
        /// 使用数据读取器转载实例状态
        /// </summary>
        /// <param name="reader">实例状态来源<see cref="SqlDataReader"/></param>
        protected override void Refactoring(SqlDataReader reader)
        {
            ArticleID = reader.GetSafeValue<int>("ArticleID");
            ArticleTitle = reader.GetSafeValue<string>("ArticleTitle");
            CategoryID = reader.GetSafeValue<byte>("CategoryID");
            IndexShow = reader.GetSafeValue<bool>("IndexShow");
            Prominent = reader.GetSafeValue<bool>("Prominent");
            // ArticleContent and LinkURL become null when the column is NULL or cannot be
            // converted.
            ArticleContent = reader.GetSafeValue<string>("ArticleContent", (string)null);
            PublishDate = reader.GetSafeValue<DateTime>("PublishDate");
            LinkURL = reader.GetSafeValue<string>("LinkURL", (string)null);
            // OrderID is a short, and a NULL column loads as 0.
            OrderID = reader.GetSafeValue<short>("OrderID");
        }
	}
}
