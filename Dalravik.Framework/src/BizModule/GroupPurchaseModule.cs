/*
 * Business layer over the group-purchase service. GetUsableGpasInfo checks that a purchase
 * activity exists and that now falls within its time window. If not, it writes an
 * alert-and-redirect script to the current HTTP response and ends the response, so it must run
 * inside a page request. The other methods pass code validation, code usage and product lookups
 * straight to the service and return its results.
 */
using System;
using System.Collections.Generic;
using Dalravik.DB;
using Dalravik.DB.Entity;
using Dalravik.DB.Service;
using Dalravik.Framework.Service;
using System.Web;

namespace Dalravik.Framework.BizModule
{
    public class GroupPurchaseModule:BizModule
    {
        GroupPurchaseService gpasService = ServiceFactory.CreateService<GroupPurchaseService>();

        /// <summary>
        /// 根据当前时间获取可以使用的团购活动
        /// </summary>
        /// <param name="gpasId"></param>
        /// <returns></returns>
        public virtual GroupPurchase GetUsableGpasInfo(int gpasId) 
        {
            GroupPurchase gp = gpasService.GetUsableGpasInfo(gpasId);
            // gpasId 0 is refused even when the service found an entry. Response.End stops the
            // request by throwing ThreadAbortException, so execution does not reach the date
            // checks with a null gp.
            if (gp == null || gpasId == 0)
            {
                HttpContext.Current.Response.Write("<script>alert('无效的团购');window.location.href='" + VirtualPathUtility.ToAbsolute("~/Default.aspx") + "'</script>");
                HttpContext.Current.Response.End();
            }
            // The window is inclusive at both ends: an activity whose StartTime or EndTime equals
            // now passes both checks.
            if (gp.StartTime > DateTime.Now)
            {
                HttpContext.Current.Response.Write("<script>alert('本次团购活动还未开始');window.location.href='" + VirtualPathUtility.ToAbsolute("~/Default.aspx") + "'</script>");
                HttpContext.Current.Response.End();
            }
            if (gp.EndTime < DateTime.Now)
            {
                HttpContext.Current.Response.Write("<script>alert('本次团购活动已经过期');window.location.href='" + VirtualPathUtility.ToAbsolute("~/Default.aspx") + "'</script>");
                HttpContext.Current.Response.End();
            }
            return gp;
        }

        /// <summary>
        /// 根据团购活动获取商品信息
        /// </summary>
        /// <param name="gpasId"></param>
        /// <returns></returns>
        public virtual Dictionary<int, int> GetProductQuantity(int gpasId)
        {
            // The meaning of the keys and values comes from the service; this layer does not check
            // gpasId.
            return gpasService.GetGpasProduct(gpasId);
        }

        /// <summary>
        /// 是否是有效的团购码
        /// </summary>
        /// <param name="gpasId"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public virtual bool ValidGpasCode(int gpasId,string code)
        {
            return gpasService.ValidGpasCode(gpasId,code);
        }

        /// <summary>
        /// 验证团购码，返回有效团购码中有效的促销信息
        /// </summary>
        /// <returns></returns>
        public virtual Dictionary<int, int> ValidGpasCode(string code)
        {
            return gpasService.ValidGpasCode(code);
        }

        /// <summary>
        /// 当订单用的团购码
        /// </summary>
        /// <param name="promotionCode">促销iD和促销码集合</param>
        /// <param name="orderID">订单</param>
        public virtual int UpdateCodeUse(Dictionary<string, int> promotionCode, int orderID)
        {
            // The int result is the service's own status or count, returned without
            // interpretation.
            return gpasService.UpdateCodeUse(promotionCode,orderID);
        }

        #region 团采活动

        /// <summary>
        /// 检查团采码是否存在
        /// </summary>
        /// <param name="groupCode"></param>
        /// <returns></returns>
        public virtual int CheckGroupCode(string groupCode)
        {
            // Returns the service's int for the code unchanged; callers decide which values count
            // as existing.
            return gpasService.CheckGroupCode(groupCode);
        }

        /// <summary>
        /// 根据团采码获取活动商品信息
        /// </summary>
        /// <param name="groupCode"></param>
        /// <returns></returns>
        public virtual Dictionary<int, int> GetPromotionProduct(string groupCode)
        {
           return gpasService.GetPromotionProduct(groupCode);
        }

        /// <summary>
        /// 获取团采活动商品id
        /// </summary>
        /// <param name="orderID"></param>
        /// <returns></returns>
        public virtual int[] GetGroupProductID(int orderID)
        {
            return gpasService.GetGroupProductID(orderID);
        }

        #endregion
    }
}
