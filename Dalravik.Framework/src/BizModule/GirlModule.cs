/*
 * Business layer over the girl service for a vote contest. The list methods take the service's
 * list, order it by ID, by display order or by vote count, and can trim it. InsertVote checks the
 * login and a per-day cookie, then asks the service to record the vote. Every refused vote ends as
 * a BeanException whose message is meant for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalravik.DB;
using Dalravik.DB.Entity;
using Dalravik.DB.Service;
using Dalravik.Framework;
using Dalravik.Framework.Service;
using System.Web;

namespace Dalravik.Framework.BizModule
{
    public class GirlModule : BizModule
    {
        GirlService gService = ServiceFactory.CreateService<GirlService>();

        #region 获取数据集合

        /// <summary>
        /// 根据美女ID获取美女列表
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public virtual IList<DB.Entity.Girl> GetGirlListDate(int size)
        {
            // A size of 0 means no limit. A positive size keeps that many entries with the highest
            // BeautyID. A negative size makes Take return an empty list.
            if (size != 0)
            {
                return gService.GetGirlList().OrderByDescending(g => g.BeautyID).Take(size).ToList();
            }
            else
            {
                return gService.GetGirlList().OrderByDescending(g => g.BeautyID).ToList();
            }
        }
        /// <summary>
        /// 根据排序ID获取美女列表
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public virtual IList<DB.Entity.Girl> GetGirlListOrderID(int size)
        {
            if (size != 0)
            {
                return gService.GetGirlList().OrderBy(g => g.OrderID).Take(size).ToList();
            }
            else
            {
                return gService.GetGirlList().OrderBy(g => g.OrderID).ToList();
            }
        }

        /// <summary>
        /// 根据得票数获取美女信息
        /// </summary>
        /// <returns></returns>
        public virtual IList<Girl> GetGirlListVoteNum()
        {
            return gService.GetGirlList().OrderByDescending(g => g.VoteNum).ToList();
        }

        /// <summary>
        /// 根据得票数获取美女信息
        /// </summary>
        /// <returns></returns>
        public virtual IList<Girl> GetGirlListVoteNum(int top)
        {
            return gService.GetGirlList().OrderByDescending(g => g.VoteNum).Take(top).ToList();
        }

        /// <summary>
        /// 根据得票数获取美女信息
        /// </summary>
        /// <returns></returns>
        public virtual IList<Girl> GetGirlListVoteNumSkip(int top)
        {
            // Drops the first top entries of the vote ranking and returns the rest, so it
            // complements GetGirlListVoteNum(top); with top 3 and ten girls, positions 4 to 10
            // come back.
            return gService.GetGirlList().OrderByDescending(g => g.VoteNum).Skip(top).ToList();
        }
        #endregion

        #region 单个美女
        /// <summary>
        /// 获取美女详细信息
        /// </summary>
        /// <param name="beautyID"></param>
        /// <returns></returns>
        public virtual Girl GetGirl(int beautyID)
        {
            return gService.GetGirl(beautyID);
        }
        #endregion

        #region 投票
        /// <summary>
        /// 投票
        /// </summary>
        /// <param name="beautyID"></param>
        /// <param name="userID"></param>
        public virtual void InsertVote(int beautyID, int userID, string voteIP)
        {
            // userID 0 and userID 10000 are both refused with the must-log-in message, before any
            // cookie or service work.
            if (userID == 0 || userID == 10000)
            {
                throw new BeanException("登录优选网上超市后才可以对您支持的选手投票!");
            }
            if (beautyID == 0)
            {
                throw new BeanException("登录优选网上超市后才可以对您支持的选手投票!");
            }
            HttpCookie cookies = HttpContext.Current.Request.Cookies["GirlVote"];
            if (cookies == null)
            {
                cookies = new HttpCookie("GirlVote");
            }
            // Cookie values serialize as key=value pairs joined by '&', one pair for each vote
            // stored, so three pieces mean three votes today; "7=1&7=4&7=9" splits into 3 and is
            // refused.
            if (cookies.Values.Count > 0)
            {
                if (cookies.Values.ToString().Split('&').Count() >= 3)
                {
                    throw new BeanException("您今天的票数已经投完!");
                }
            }
            int voteResult = gService.InsertVote(beautyID, userID, voteIP);
            // The service returns a status. 0 records the vote in the cookie. 3, 1 and 2 map to
            // the not-activated, per-IP daily limit and per-user daily limit messages, and any
            // other value is a generic failure.
            if (voteResult == 0)
            {
                // Expiry is set to 23:59:59 of the current day by formatting today's date and
                // parsing it back, so the cookie's vote count starts over the next day.
                cookies.Expires = Convert.ToDateTime(DateTime.Now.Date.ToString("d") + " 23:59:59");
                cookies.Values.Add(userID.ToString(), beautyID.ToString());
                HttpContext.Current.Response.SetCookie(cookies);
            }
            else if (voteResult == 3)
            {
                throw new BeanException("您的用户还没有激活,激活后才能对您支持的美女投票!");
            }
            else if (voteResult == 1)
            {
                throw new BeanException("您所在的IP地址今天已经超过30票!请您明天继续关注和支持本活动!");
            }
            else if (voteResult == 2)
            {
                throw new BeanException("您今天的已经投了3票!请您明天继续关注和支持本活动!");
            }
            else
            {
                throw new BeanException("投票失败!");
            }
        }
        #endregion

        /// <summary>
        /// 获取指定日期列表
        /// </summary>
        /// <returns></returns>
        public virtual IList<Girl> GetWeekList(DateTime startDate, DateTime endDate)
        {
            return gService.GetGirlList(startDate, endDate);
        }
    }
}
