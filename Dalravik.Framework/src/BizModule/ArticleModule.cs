/*
 * Wraps ArticleService for article, information, promotion and friend-link queries. Most methods
 * load a full list from the service, then apply counts and paging in memory. Size arguments cap
 * results with Take. The two paged methods share the same arithmetic: round the page count up,
 * clamp a too-large page number to the last page, then skip and take. Promotion and half-product
 * queries return the service's DataSet or DataTable untouched. The static promotion-page lookup
 * calls the service class directly instead of the instance field.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dalravik.DB.Entity;
using Dalravik.DB.Service;
using Dalravik.Framework.Service;

namespace Dalravik.Framework.BizModule
{
    /// <summary>
    /// 文章业务类
    /// 最新资讯|新闻事件,促销信息
    /// </summary>
    public class ArticleModule : BizModule
    {
        /// <summary>
        /// Created once per module instance and used by every instance method.
        /// </summary>
        ArticleService aService = ServiceFactory.CreateService<ArticleService>();

        /// <summary>
        /// 获取所有文章
        /// </summary>
        public virtual IList<Article> GetArticleList()
        {
            return aService.GetArticleList();
        }

        /// <summary>
        /// 获取指定分类的文章列表
        /// </summary>
        /// <param name="categoryID">分类ID</param>
        /// <param name="size">文章数量,0为所有文章</param>
        /// <returns></returns>
        public virtual IList<Article> GetArticleList(int categoryID, int size)
        {
            // A size of 0 returns the service's whole list. A positive size takes the first
            // entries in service order. A negative size gives an empty list, because Take treats
            // it as 0.
            if (size == 0)
                return aService.GetArticleList(categoryID);
            else
                return aService.GetArticleList(categoryID).Take(size).ToList();
        }

        /// <summary>
        /// 获取栏目分页信息
        /// </summary>
        /// <param name="categoryID"></param>
        /// <param name="pageID"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public virtual IList<Article> GetCategoryList(int categoryID, int pageID, int pageSize, out int total)
        {
            // Loads every article and filters by category in memory, so total counts only this
            // category.
            IList<Article> articleList = aService.GetArticleList().Where(a => a.CategoryID == categoryID).ToList();
            total = articleList.Count;
            // Rounds the page count up: 23 articles at pageSize 10 give 3 pages.
            int pages = total % pageSize == 0 ? total / pageSize : total / pageSize + 1;
            // Turns the 1-based pageID into a skip count and clamps past-the-end requests to the
            // last page: pageID 5 of 3 skips 20 and returns the 3 remaining articles. With no
            // articles, pages is 0 and the skip is negative, which LINQ treats as skipping nothing
            // on an empty list.
            return articleList.Skip((pageID > pages ? pages - 1 : pageID - 1) * pageSize).Take(pageSize).ToList();
        }

        /// <summary>
        /// 获取新闻详细
        /// </summary>
        /// <returns></returns>
        public virtual Article GetNewsDetail(int nID)
        {
            // Returns the first article with this ID, or null when none matches.
            IList<Article> articleList = aService.GetArticleList().Where(a => a.ArticleID == nID).ToList();
            if (articleList.Count > 0)
                return articleList[0];
            else
                return null;
        }
        /// <summary>
        /// 获取信息列表
        /// </summary>
        /// <returns></returns>
        public virtual IList<Information> GetInformationList()
        {
            // Only this overload sorts by OrderID; the other two keep the service order.
            return aService.GetInformationList().OrderBy(i => i.OrderID).ToList();
        }

        /// <summary>
        /// 获取信息列表
        /// </summary>
        /// <returns></returns>
        public virtual IList<Information> GetInformationList(int size)
        {
            // Returns only items with ShowType 1, where size 0 means all of them. A negative size
            // returns none.
            if (size == 0)
                return aService.GetInformationList().Where(i => i.ShowType == 1).ToList();
            else
                return aService.GetInformationList().Where(i => i.ShowType == 1).Take(size).ToList();
        }

        /// <summary>
        /// 获取信息列表分页
        /// </summary>
        /// <param name="pageID"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public virtual IList<Information> GetInformationList(int pageID, int pageSize, out int total)
        {
            // Pages over the whole information list, without the ShowType filter or OrderID sort,
            // clamped the same way as GetCategoryList.
            IList<Information> informationList = aService.GetInformationList();
            total = informationList.Count;
            int pages = total % pageSize == 0 ? total / pageSize : total / pageSize + 1;
            return informationList.Skip((pageID > pages ? pages - 1 : pageID - 1) * pageSize).Take(pageSize).ToList();
        }

        /// <summary>
        /// 获取活动列表
        /// </summary>
        /// <returns></returns>
        public virtual DataSet GetPromotionDetail(int promotionPageId)
        {
            return aService.GetPromotionDetail(promotionPageId);
        }

        /// <summary>
        /// 获取活动列表
        /// </summary>
        /// <returns></returns>
        public virtual DataTable GetPromotionDetail()
        {
            return aService.GetPromotionDetail();
        }

        /// <summary>
        /// 获取友情链接列表
        /// </summary>
        /// <param name="size">文章数量,0为所有文章</param>
        /// <returns></returns>
        public virtual IList<FriendLink> GetFriendLinkList(int size)
        {
            // Any size of 0 or less returns every link, unlike GetArticleList, where a negative
            // size returns none.
            if (size > 0)
                return aService.GetFriendLinkList().Take(size).ToList();
            else
                return aService.GetFriendLinkList();
        }

        /// <summary>
        /// 获取活动专区列表
        /// </summary>
        /// <returns></returns>
        public virtual DataSet GetHalfProduct(int HalfType)
        {
            return aService.GetHalfProduct(HalfType);
            
        }
        /// <summary>
        /// 通过PromotionPageID获取促销列表
        /// </summary>
        /// <param name="promotionId"></param>
        /// <returns></returns>
        public static System.Data.DataTable GetPromotionPageDetail(int promotionId)
        {
            // Static, so it calls the static ArticleService method directly and never touches the
            // aService field.
            return DB.Service.ArticleService.GetPromotionPageDetail(promotionId);
        }
    }
}
