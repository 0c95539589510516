/*
 * Serves product category lists and navigation data, asking a new GlobalService made through
 * ServiceFactory on every call. Most category methods filter or order the full collection returned
 * by GetCategorys in memory with LINQ, or return that collection whole. The navigation,
 * advertising-image and brand methods pass their arguments to the matching GlobalService method
 * and return its result unchanged.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dalravik.DB.Entity;
using Dalravik.DB.Service;
using Dalravik.Framework.Service;

namespace Dalravik.Framework.BizModule {
    /// <summary>
    /// 类目业务模块：类目列表、导航列表
    /// </summary>
    public class CategoryModule : BizModule {

        /// <summary>
        /// 获取商品类目
        /// </summary>
        /// <returns></returns>
        public virtual EntityCollection<Category> GetCategorys() {
            GlobalService globalService = ServiceFactory.CreateService<GlobalService>();

            // Returns the service's collection as it comes; the other methods fetch it again for
            // each query instead of keeping it.
            return globalService.GetCategorys();
            
        }

        /// <summary>
        /// 获取商品类目
        /// </summary>
        /// <returns></returns>
        public virtual IList<Category> GetCategorys(int parentID) {
            GlobalService globalService = ServiceFactory.CreateService<GlobalService>();
            // Direct children only: the categories whose ParentID equals parentID, ordered by
            // OrderID. The list is empty when none match.
            return (from c in globalService.GetCategorys()
                    where c.ParentID == parentID
                    orderby c.OrderID
                    select c).ToList();
        }
        /// <summary>
        /// 获取类目导航
        /// </summary>
        /// <returns></returns>
        public virtual IList<Category> GetCategoryNavigation(int categoryID) {
            GlobalService globalService = ServiceFactory.CreateService<GlobalService>();
            return globalService.GetCategorys();
        }

        /// <summary>
        /// 获得某分类的基本信息，特别是获得分类的LevelNo路径
        /// </summary>
        /// <param name="categoryID"></param>
        /// <returns></returns>
        public virtual IList<Category>GetCategoryInfo(int categoryID) {
            GlobalService globalService = ServiceFactory.CreateService<GlobalService>();

            // Returns a list rather than a single item, holding every category with this ID. It is
            // empty when there is none.
            return (from c in globalService.GetCategorys()
                    where c.CategoryID == categoryID
                    select c).ToList();
        }

        /// <summary>
        /// 获得当前分类及其子分类的ID及其level，用于子分类列表
        /// </summary>
        /// <param name="parentID"></param>
        /// <returns></returns>
        public virtual IList<Category>GetCategoryChild(int parentID) {
            GlobalService globalService = ServiceFactory.CreateService<GlobalService>();
            // Holds the category itself plus its direct children, sorted by CategoryID first, so
            // the parent comes first only when its ID is lowest. For parentID 5 with children 12
            // and 3, the order is 3, 5, 12.
            return (from c in globalService.GetCategorys()
                    where c.CategoryID == parentID || c.ParentID == parentID
                    orderby c.CategoryID, c.CategoryLevel
                    select c).ToList();
        }

        /// <summary>
        /// Returns the category together with its chain of ancestors, ordered by CategoryLevel.
        /// </summary>
        public virtual IList<Category>GetCategoryParent(int categoryID) {
            GlobalService globalService = ServiceFactory.CreateService<GlobalService>();
            // ID 0 is excluded here and in the loop, so it acts as the stop marker. Asking for
            // category 0 or for an unknown ID returns an empty list.
            var cates = (from c in globalService.GetCategorys()
                                              where c.CategoryID == categoryID && c.CategoryID != 0
                                              orderby c.OrderID
                                              select c).ToList();
            if (cates.Count > 0) {
                bool hasParent = true;
                int parentID = cates[0].ParentID;
                // Walks up the ParentID links, inserting each ancestor at the front, until a
                // parent ID is 0 or is not found. ParentID values must not form a cycle, or the
                // loop never ends. For example, 30→12→3→0 yields [3, 12, 30].
                while (hasParent) {
                    var v = (from c in globalService.GetCategorys()
                             where c.CategoryID == parentID && c.CategoryID != 0
                             select c).ToList();
                    if (v.Count > 0) {
                        cates.Insert(0, (from c in globalService.GetCategorys()
                                         where c.CategoryID == parentID && c.CategoryID != 0
                                         select c).ToList()[0]);
                        parentID = (from c in globalService.GetCategorys()
                                    where c.CategoryID == parentID && c.CategoryID != 0
                                    select c).ToList()[0].ParentID;
                    } else {
                        hasParent = false;
                    }
                }
            }
            // The final order comes from CategoryLevel, not from the walk. OrderBy is stable, so
            // categories with equal levels keep their walk order.
            return cates.OrderBy(c => c.CategoryLevel).ToList();
        }

        /// <summary>
        /// 获得导航数据标签,导航类型为1或3
        /// 得到一级导航栏目
        /// </summary>
        /// <param name="channelID"></param>
        /// <param name="showPage"></param>
        /// <returns></returns>
        public virtual IList<CategoryNavig> GetNavigList(int channelID, int showPage) {
            GlobalService globalService = ServiceFactory.CreateService<GlobalService>();
            return globalService.GetNavigList(channelID, showPage);
        }

        /// <summary>
        /// 获得导航数据标签,导航类型为2或3
        /// 获得各级导航栏目名称及链接
        /// </summary>
        /// <param name="channelID"></param>
        /// <param name="showPage"></param>
        /// <returns></returns>
        public virtual DataTable GetNavigTable(int channelID, int showPage,int navigType) {
            GlobalService globalService = ServiceFactory.CreateService<GlobalService>();
            return globalService.GetNavigTable(channelID, showPage, navigType);
        }

        /// <summary>
        /// 获得广告及设置的图片
        /// </summary>
        /// <param name="pageID"></param>
        /// <param name="categoryID"></param>
        /// <param name="type"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public virtual DataTable GetCategoryADImg(int pageID, int categoryID, int type, int size) {
            GlobalService globalService = ServiceFactory.CreateService<GlobalService>();
            return globalService.GetCategoryADImg(pageID, categoryID, type, size);
        }

        public virtual IList<RecommendImages> GetCategoryADImg(int pageID) {
            GlobalService globalService = ServiceFactory.CreateService<GlobalService>();
            return globalService.GetCategoryADImg(pageID);
        }

        public virtual DataTable GetReCommendBrandList(int categoryID, int size) {
            GlobalService globalService = ServiceFactory.CreateService<GlobalService>();
            return globalService.GetReCommendBrandList(categoryID, size);
        }
    }
}
