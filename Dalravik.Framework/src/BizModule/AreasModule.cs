/*
 * Filters the area list from AreasService.Areas() in memory with LINQ, by level, by level and
 * parent, or by ID. Each lookup calls Areas() again on the shared service field. The DataSet
 * detail query goes straight to the service.
 */
using System.Collections.Generic;
using System.Linq;
using Dalravik.DB.Service;
using Dalravik.Framework.Service;
using Dalravik.DB.Entity;

namespace Dalravik.Framework.BizModule
{
    /// <summary>
    /// 地区运费模块
    /// </summary>
    public class AreasModule : BizModule
    {
        /// <summary>
        /// Created once per module instance through ServiceFactory and used by every method here.
        /// </summary>
        AreasService aService = ServiceFactory.CreateService<AreasService>();

        /// <summary>
        /// 列出指定级数、父类下的地区
        /// </summary>
        /// <returns></returns>
        public virtual IList<Areas> GetAreaList(int level, int parentID)
        {
            // Both conditions must hold, so level 2 with parent 5 returns only level-2 areas whose
            // ParentID is 5. No match gives an empty list, not null.
            return aService.Areas().Where(a => a.AreaLevel == level && a.ParentID == parentID).ToList();
        }
        /// <summary>
        /// 列出指定级数下的地区
        /// </summary>
        /// <returns></returns>
        public virtual IList<Areas> GetAreaList(int level)
        {
            return aService.Areas().Where(a => a.AreaLevel == level).ToList();
        }
        /// <summary>
        /// 列出所有地区
        /// </summary>
        /// <returns></returns>
        public virtual IList<Areas> GetAreaList()
        {
            return aService.Areas();
        }
        /// <summary>
        /// 获取指定地区的信息
        /// </summary>
        /// <param name="areaID"></param>
        /// <returns></returns>
        public virtual Areas GetArea(int areaID)
        {
            // FirstOrDefault gives null when no area has this ID. If several share it, the first
            // in service order wins.
            return aService.Areas().FirstOrDefault(a => a.AreaID == areaID);
        }
        /// <summary>
        /// 获取指定地区的信息
        /// </summary>
        /// <param name="areaID"></param>
        /// <returns></returns>
        public virtual Areas GetArea(int areaID, int level)
        {
            // Also null when the ID exists but at a different level.
            return aService.Areas().FirstOrDefault(a => a.AreaID == areaID && a.AreaLevel == level);
        }
        /// <summary>
        /// 获取指定地区的详细
        /// </summary>
        /// <param name="areaID"></param>
        /// <returns></returns>
        public virtual System.Data.DataSet GetUserAreaDetail(int areaID)
        {
            return aService.GetUserAreaDetail(areaID);
        }
    }
}
