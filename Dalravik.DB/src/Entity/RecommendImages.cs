using System;
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Entity
{
    /// <summary>
    /// 推荐的商品、品牌、文章、活动图片
    /// </summary>
    public class RecommendImages : EntityBase
    {

        /// <summary>
        /// Key form "ImgID:{0}", so image 7 yields "ImgID:7".
        /// </summary>
        private const string KeyStruct = "ImgID:{0}";
        public override string Key
        {
            get { return string.Format(KeyStruct, ImgID); }

        }
        internal override string Table
        {
            get { return "RecommendImages"; }
        }

        /// <summary>
        /// 推荐图片ID
        /// </summary>
        public int ImgID { get; set; }
        /// <summary>
        /// 图片标题
        /// </summary>
        public string ImgTitle { get; set; }

        /// <summary>
        /// 图片URL
        /// </summary>
        public string ImgURL { get; set; }
        /// <summary>
        /// 相关URL链接
        /// </summary>
        public string LinkURL { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        public Int16 RankRate { get; set; }
        /// <summary>
        /// 类别 1图片描述 2商品信息 3优惠券信息 4商家信息  
        /// </summary>
        public byte Type { get; set; }
        /// <summary>
        /// 类别id(主要用于获取该品类下的热门商品)
        /// </summary>
        public int CategoryID { get; set; }
        /// <summary>
        /// 所属页面 1首页 2购物指南 3品牌商城 4品牌馆 5积分首页 6积分商城 7出海专区 8热门礼品
        /// </summary>
        public byte ImgPage { get; set; }
        /// <summary>
        /// 展示时间
        /// </summary>
        public DateTime ShowDate { get; set; }


        /// <summary>
        /// Every field is read without an explicit fallback, so a missing or null column yields the
        /// type's default, for example an empty ShowDate becomes DateTime.MinValue.
        /// </summary>
        protected override void Refactoring(SqlDataReader reader )
        {
            ImgID = SafeDBValue.GetSafeValue<int>(reader, "ImgID");
            ImgTitle = SafeDBValue.GetSafeValue<string>(reader, "ImgTitle");
            ImgURL = SafeDBValue.GetSafeValue<string>(reader, "ImgURL");
            LinkURL = SafeDBValue.GetSafeValue<string>(reader, "LinkURL");
            RankRate = SafeDBValue.GetSafeValue<Int16>(reader, "RankRate");
            Type = SafeDBValue.GetSafeValue<byte>(reader, "Type");
            CategoryID = SafeDBValue.GetSafeValue<int>(reader, "CategoryID");
            // ImgPage and Type are kept as raw bytes; the meaning of each value lives only in the
            // property comments above.
            ImgPage = SafeDBValue.GetSafeValue<byte>(reader, "ImgPage");
            ShowDate = SafeDBValue.GetSafeValue<DateTime>(reader, "ShowDate");
       }
    }
}
