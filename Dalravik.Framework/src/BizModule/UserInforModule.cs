/*
 * Forwards user account operations to a user-information service created once per module instance:
 * registration, profile completion, balance and score records, partner-site joint users, CPS
 * promotion codes, password retrieval and activation. Beyond the shorter AddUserInfo, which
 * supplies an empty source, InsertBalanceRecord chooses a service overload from a type flag, and
 * GetBalanceRecord pages the full record list in memory. Several methods are not virtual, so a
 * derived module cannot override them.
 */
using System;
using System.Collections.Generic;
using Dalravik.DB.Entity;
using Dalravik.DB.Service;
using Dalravik.Framework.Service;
using System.Data;
using System.Linq;
namespace Dalravik.Framework.BizModule
{
    public class UserInforModule : BizModule
    {
        UserInforService uiService = ServiceFactory.CreateService<UserInforService>();
        public virtual int AddUserInfo(string userName, string eMail, byte userType)
        {
            // Registers with an empty string as the source; the overload below takes the source
            // explicitly.
            return uiService.AddUserInfo(userName, eMail, userType, "");
        }

        public int AddUserInfo(string userName, string eMail, byte userType,string soure)
        {
            return uiService.AddUserInfo(userName, eMail, userType, soure);
        }

        public virtual int PerfectUserInfo(string userName,byte sex,DateTime? birthday,string recommendUser,int userType,string realName,int areaID,string address,string telephone,string cellPhone,string zipCode,bool? isDefault)
        {
            return uiService.PerfectUserInfo(userName, sex, birthday, recommendUser, userType, realName, areaID, address, telephone, cellPhone, zipCode, isDefault);
        }

        public virtual DataRow GetUserInfo(int userID,string userName)
        {
            return uiService.GetUserInfo(userID, userName);
        }

        public virtual UserInfor GetUserInfo(int userID)
        {
            return uiService.GetUserInfo(userID);
        }

        public virtual IList<UserBalanceRecord> InsertBalanceRecord(string userName,string content,int type)
        {
            // Type 0 treats content as an amount and parses it with Convert.ToDecimal, which
            // throws FormatException for text such as "abc" and gives 0 for null; any other type
            // passes content through as text.
            if (type == 0)
                return uiService.InsertBalanceRecord(Convert.ToDecimal(content), userName);
            else
                return uiService.InsertBalanceRecord(content, userName);

        }

        public virtual IList<UserBalanceRecord> GetBalanceRecord(string userName,int pageID,int pageSize, out int total)
        {
            
            IList<UserBalanceRecord> pList= uiService.GetBalanceRecord(userName);
            total=pList.Count;
            int totalPage=0;
            // With 0 records totalPage is 0, so pageID 1 is clamped to a skip of -pageSize, which
            // Skip treats as 0, and an empty list comes back; a pageSize of 0 throws
            // DivideByZeroException.
            totalPage=total%pageSize==0?total/pageSize:(total/pageSize)+1;
            return pList.Skip<UserBalanceRecord>((pageID>totalPage?totalPage-1:pageID - 1) * pageSize).Take<UserBalanceRecord>(pageSize).ToList();
        }

        public virtual IList<UserScoreRecord> GetScoreRecord(int userID)
        {
            return uiService.GetScoreRecord(userID);
        }

        public virtual int InsertCPSUser(CPSUserInfo cpsItem)
        {
            return uiService.InsertCPSUser(cpsItem);
        }

        public virtual bool ExistsJointUser(string source,string introducerID)
        {
            return uiService.ExistsJointUser(source, introducerID);
        }
        /// <summary>
        /// Unlike ExistsJointUser, this check takes the numeric user ID rather than an introducer
        /// string.
        /// </summary>
        public bool CheckJointUser(string source, int userId)
        {
            return uiService.CheckJointUser(source, userId);
        }

        public virtual void InsertJointUser(string source, string joinLoginUserId, string userMail, string realName, string gender, string phone, string mobilePhone)
        {
            uiService.InsertJointUser(source, joinLoginUserId, userMail, realName, gender, phone, mobilePhone);
        }

        public virtual string GetCPSPromotionCode(PromotionCode pc)
        {
            return uiService.GetCPSPromotionCode(pc);
        }

        public virtual void AddUserScoreRecord(int userID,int userScore,int type)
        {
            uiService.AddUserScoreRecord(userID, userScore, type);
        }

        /// <summary>
        /// This overload lets callers pass IsChecked; the virtual one above omits it and leaves
        /// that value to the service.
        /// </summary>
        public void AddUserScoreRecord(int userID, int userScore, int type ,string IsChecked)
        {
            uiService.AddUserScoreRecord(userID, userScore, type, IsChecked);
        }

        public virtual DataTable RetrievePassword(string nameORmail,string guID)
        {
            return uiService.RetrievePassword(nameORmail, guID);
        }


        public virtual DataTable RetrievePassword(string guid,int effectiveDay)
        {
            return uiService.RetrievePassword(guid, effectiveDay);
        }
        public virtual bool UpdateRetrievePassword(string guid, int userid)
        {
            return uiService.UpdateRetrievePassword(guid,userid);
        }

        public virtual bool ActivationUser(int userID, string userEmail)
        {
            return uiService.ActivationUser(userID, userEmail);
        }
        public string GetUserName(int userID)
        {
            return uiService.GetUserName(userID);
        }
        public bool CheckLogin(string userName)
        {
            return uiService.CheckLogin(userName);
        }

        public decimal GetScoreNow(int userID)
        {
            return uiService.GetScoreNow(userID);
        }
    }
}
