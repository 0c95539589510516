using System.Collections.Generic;
using Dalravik.DB.Entity;
using Dalravik.DB.Service;
using Dalravik.Framework.Service;
using System.Data;

namespace Dalravik.Framework.BizModule {
    /// <summary>
    /// Every member is virtual and only forwards to pcService, so a subclass can override single
    /// calls without touching the service.
    /// </summary>
    public class ProductCommentModule : BizModule {
        /// <summary>
        /// 产品评论Service
        /// </summary>
        private ProductCommentService pcService = ServiceFactory.CreateService<ProductCommentService>();

        /// <summary>
        /// 提交新的用户评论
        /// </summary>
        /// <param name="comment">ProductComment实体实例</param>
        /// <returns>新纪录的标示ID</returns>
        public virtual int AddProductComment(ProductComment comment) {

            // The returned ID is whatever the service reports for the new record; this layer adds
            // no check.
            return pcService.AddProductComment(comment);

        }

        /// <summary>
        /// 提交商品咨询
        /// </summary>
        /// <param name="productID">商品标示</param>
        /// <param name="userID">发送用户的ID
        /// </param>
        /// <param name="userMail">用户Mail</param>
        /// <param name="nickName">用户名称</param>
        /// <param name="content">内容</param>
        /// <returns></returns>
        public virtual int AddProductFeedBack(int productID, int userID, string userMail, 
            string nickName, string content) {
            return pcService.AddProductFeedBack(productID, userID, userMail, nickName, content);
        }

        /// <summary>
        /// Feedback for one product comes back as a raw DataTable, not as entities.
        /// </summary>
        public virtual DataTable GetProductFeedBack(int productID) {
            return pcService.GetProductFeedBack(productID);
        }

        /// <summary>
        /// 获得商品评论
        /// </summary>
        /// <param name="productID"></param>
        /// <param name="size"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public virtual IList<ProductComment> GetProductComment(int productID, int size,
            int type) {
            // The three-argument overload returns entities for one product; the two-argument one
            // returns a category list, so the argument count picks the query.
            return pcService.GetProductComment(productID, size, type);
        }

        /// <summary>
        /// 获得发表了评论的产品列表（首页列表）
        /// </summary>
        /// <param name="categoryID"></param>
        /// <param name="showPage"></param>
        /// <returns></returns>
        public virtual DataTable GetProductComment(int categoryID, int showPage) {
            return pcService.GetProductComment(categoryID, showPage);
        }

    }
}
