/*
 * Selects group-buy offers from the full list the service returns, filtering in memory. An offer
 * counts as active when its GroupState is 2 and the current time lies strictly between its start
 * and end dates. A WareHouse of 0 matches every warehouse or area.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dalravik.DB.Service;
using Dalravik.Framework.Service;
using Dalravik.DB.Entity;

namespace Dalravik.Framework.BizModule
{
    public class GroupBuyModule : BizModule
    {
        GroupBuyService gbService = ServiceFactory.CreateService<GroupBuyService>();
        public virtual GroupBuy GetGroupBuy(int tuanID)
        {
            // A tuanID of 0 returns the first active offer, or null when none is active; a nonzero
            // ID is looked up in the unfiltered list, without the active check.
            if (tuanID == 0)
                return GetGroupBuyList().FirstOrDefault();
            else
                return gbService.GetGroupBuy().Where(g => g.GroupID.Equals(tuanID)).FirstOrDefault();
        }

        public virtual GroupBuy GetGroupBuy(int tuanID, int warehouse)
        {
            // The warehouse filter applies only when tuanID is 0; a nonzero tuanID ignores
            // warehouse entirely.
            if (tuanID == 0)
                if (warehouse == 0)
                    return GetGroupBuyList().FirstOrDefault();
                else
                    return GetGroupBuyList().Where(p => p.WareHouse == warehouse || p.WareHouse==0).FirstOrDefault();
            else
                return gbService.GetGroupBuy().Where(g => g.GroupID.Equals(tuanID)).FirstOrDefault();
        }

        public virtual int GetIsGroupBuy(int productID)
        {
            return gbService.GetIsGroupBuy(productID);
        }

        public virtual IList<GroupBuy> GetGroupBuyList(int tuanID, int areaID)
        {
            // Excludes the offer with tuanID; an areaID of 0 skips the area filter.
            if (areaID == 0)
                return GetGroupBuyList().Where(g => !g.GroupID.Equals(tuanID)).ToList();
            else
                return GetGroupBuyList().Where(g => !g.GroupID.Equals(tuanID) && (g.WareHouse == areaID || g.WareHouse == 0)).ToList();
        }

        public virtual IList<GroupBuy> GetGroupBuyList()
        {
            return gbService.GetGroupBuy().Where(gb => gb.GroupState == 2 && gb.StartDate < DateTime.Now && gb.EndDate > DateTime.Now)
                .ToList();
        }
        public virtual void InsertGroupBuyOrder(int orderID)
        {
            gbService.InsertGroupBuyOrder(orderID);
        }
        public virtual int GetTotalBuyNum(int GroupID)
        {
            return gbService.GetTotalBuyNum(GroupID);
        }
    }
}
