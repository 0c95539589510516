/*
 * Wraps member-account data access over SQL Server: each method builds its own SqlParameter array
 * and hands either inline SQL or a stored procedure name to the gateway returned by
 * SqlGateway.SqlGateway.CreateInstance(). Results come back as affected-row counts, scalars, raw
 * DataRow/DataTable objects, or lists mapped to entity types. The class keeps no fields, so
 * nothing is shared between calls except the database. The password-recovery methods form a
 * sequence on the RetrievePassword table: one overload inserts a request, the other finds it while
 * it is recent and unused, and UpdateRetrievePassword stamps it as used. The GetUserInfo and score
 * methods read the same UserInfor member row and the same CurrSocer column.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;
using Dalravik.DB;
using System.Data.Common;
using System.Data;
using Dalravik.DB.Entity;
using System.Collections;

namespace Dalravik.DB.Service
{
    /// <summary>
    /// 会员信息服务类(UserInfor)
    /// </summary>
    public class UserInforService : ServiceBase
    {

        /// <summary>
        /// 设置UserInfo表
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="eMail"></param>
        /// <param name="userType"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public virtual int AddUserInfo(string userName,string eMail,byte userType,string source)
        {
            // Placeholders bind by parameter name, not array position, so the array order need not
            // follow the column order in the insert.
            SqlParameter[] parms=new SqlParameter[]{new SqlParameter("@userName",SqlDbType.VarChar,200),
                                                 new SqlParameter("@eMail",SqlDbType.VarChar,200),
                                                 new SqlParameter("@userType",SqlDbType.TinyInt,4)};
            parms[0].Value=userName;
            parms[1].Value=eMail;
            parms[2].Value=userType;

            StringBuilder strSql=new StringBuilder();
            // The column list and the values clause pair up by position: email, name, type.
            strSql.Append("insert into UserInfor(userEmail,UserName,UserType) ");
            strSql.Append("values(@eMail,@userName,@userType)");

            return SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(strSql.ToString(), CommandType.Text, parms);
        }

        /// <summary>
        /// 完善用户资料
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="sex"></param>
        /// <param name="birthday"></param>
        /// <param name="recommendUser"></param>
        /// <param name="userType"></param>
        /// <param name="realName"></param>
        /// <param name="areaID"></param>
        /// <param name="address"></param>
        /// <param name="telephone"></param>
        /// <param name="cellPhone"></param>
        /// <param name="zipCode"></param>
        /// <param name="isDefault"></param>
        /// <returns></returns>
        public virtual int PerfectUserInfo(string userName, byte sex, DateTime? birthday, string recommendUser, int userType, string realName, int areaID, string address,
            string telephone, string cellPhone, string zipCode,bool? isDefault)
        {
            // With CommandType.StoredProcedure each name here must match a parameter declared by
            // SP_UserInfo_PerfectUserInfo as spelled.
            SqlParameter[] parms = new SqlParameter[] { new SqlParameter("@userName",SqlDbType.VarChar,200),
                                                        new SqlParameter("@sex",SqlDbType.Bit,1),
                                                        new SqlParameter("@birthday",SqlDbType.DateTime),
                                                        new SqlParameter("@recommendUser",SqlDbType.VarChar,200),
                                                        new SqlParameter("@userType",SqlDbType.TinyInt,4),
                                                        new SqlParameter("@realName",SqlDbType.VarChar,200),
                                                        new SqlParameter("@areaID",SqlDbType.Int,4),
                                                        new SqlParameter("@address",SqlDbType.VarChar,500),
                                                        new SqlParameter("@telephone",SqlDbType.VarChar,100),
                                                        new SqlParameter("@cellPhone",SqlDbType.VarChar,100),
                                                        new SqlParameter("@zipCode",SqlDbType.VarChar,50),
                                                        new SqlParameter("@isDefault",SqlDbType.Bit,1)};
            parms[0].Value = userName;
            parms[1].Value = sex;
            // birthday and isDefault are nullable; for a null C# value ADO.NET sends the parameter
            // as DEFAULT rather than SQL NULL, so the procedure's own default for it applies.
            parms[2].Value = birthday;
            parms[3].Value = recommendUser;
            parms[4].Value = userType;
            parms[5].Value = realName;
            parms[6].Value = areaID;
            parms[7].Value = address;
            parms[8].Value = telephone;
            parms[9].Value = cellPhone;
            parms[10].Value = zipCode;
            parms[11].Value = isDefault;
            
            // Returns the value the gateway's ExecuteNonQuery reports for the procedure call.
            return SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery("SP_UserInfo_PerfectUserInfo", CommandType.StoredProcedure, parms);            
        }

        /// <summary>
        /// 获取UserInfo下相应具体的一个会员信息及其第一个收货地址信息
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public virtual DataRow GetUserInfo(int userID, string userName)
        {
            // The address table is left-joined so a member with no address still yields one row,
            // with the address columns null.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select top(1) ui.UserID, UserEmail, UserName, Sex, Birthday, RecommendUser, Balance, CurrSocer, UserType, ");
            strSql.Append("UserAddressID, RealName, AreaID, Address, Telephone, Cellphone, ZipCode, IsDefault ");
            strSql.Append("from dbo.UserInfor ui left outer join dbo.UserAddress ua ");
            // IsDelete=0 sits in the ON clause rather than WHERE: in WHERE it would drop members
            // whose only addresses are deleted, instead of returning them with null address
            // columns.
            strSql.Append("on ui.UserID=ua.UserID and ua.IsDelete=0 ");
            // A non-empty userName wins and userID is then ignored. For example, (5, null) and (5,
            // "") filter on UserID 5, while (5, "abc") filters on the name "abc" whatever member 5
            // is.
            if (string.IsNullOrEmpty(userName))
            {
                strSql.Append("where ui.UserID=@UserID ");
            }
            else
            {
                strSql.Append("where ui.UserName=@UserName ");
            }
            // With top(1), sorting IsDefault descending puts the default address (1) before 0 and
            // before NULL, so the row carries the default address when one exists. Among equal
            // IsDefault values the chosen row is unspecified.
            strSql.Append("order by IsDefault desc ");

            // Both values are always bound even though the batch references only one of them.
            SqlParameter[] parms = new SqlParameter[] { new SqlParameter("@userID",SqlDbType.Int,8),
                                                        new SqlParameter("@userName",SqlDbType.VarChar,200)};
            parms[0].Value = userID;
            parms[1].Value = userName;
            // Reads the first row of the first table directly, so when no member matches, the
            // Rows[0] indexer throws instead of returning null.
            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(strSql.ToString(), CommandType.Text, parms).Tables[0].Rows[0];
        }

        /// <summary>
        /// 获取UserInfo下相应具体的一个会员信息
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public virtual Dalravik.DB.Entity.UserInfor GetUserInfo(int userID)
        {
            // Fetches every column of the member row and lets SelectSingle map it onto the
            // UserInfor entity. Unlike the DataRow overload, this carries no address data.
            string strSql = "select * from UserInfor where UserID = @UserID";
            return SqlGateway.SqlGateway.CreateInstance().SelectSingle<Dalravik.DB.Entity.UserInfor>
                (strSql, CommandType.Text, new SqlParameter[] { new SqlParameter("@UserID", userID) });
        }

        /// <summary>
        /// 设置UserInfor 加入储值卡卡号，更新余额，并添加充值记录
        /// </summary>
        /// <param name="cardID"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public virtual IList<UserBalanceRecord> InsertBalanceRecord(string cardID, string userName)
        {
            // The procedure's result rows are read into UserBalanceRecord objects and returned to
            // the caller.
            SqlParameter[] parms = new SqlParameter[] { new SqlParameter("@cardID",SqlDbType.VarChar,50),
                                                        new SqlParameter("@userName",SqlDbType.VarChar,50)};
            parms[0].Value = cardID;
            parms[1].Value = userName;

            return SqlGateway.SqlGateway.CreateInstance().Select<UserBalanceRecord>("SP_UserInfo_BalanceRecord", CommandType.StoredProcedure, parms);
        }

        /// <summary>
        /// 积分兑换余额
        /// </summary>
        /// <param name="useIntegral"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public virtual IList<UserBalanceRecord> InsertBalanceRecord(decimal useIntegral, string userName)
        {
            // This overload differs from the card overload only by the first parameter's type. A
            // decimal selects point redemption, and an int such as 100 also lands here because int
            // converts implicitly to decimal but not to string.
            SqlParameter[] parms = new SqlParameter[] { new SqlParameter("@useIntegral",SqlDbType.VarChar,50),
                                                        new SqlParameter("@userName",SqlDbType.VarChar,50)};
            parms[0].Value = useIntegral;
            parms[1].Value = userName;

            // The procedure named here is the points variant; the card overload calls
            // SP_UserInfo_BalanceRecord.
            return SqlGateway.SqlGateway.CreateInstance().Select<UserBalanceRecord>("SP_UserInfo_ScoreBalanceRecord", CommandType.StoredProcedure, parms);
        }

        /// <summary>
        /// 获取UserInfo下相应具体的一个会员充值记录（使用储值卡后）
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public virtual IList<UserBalanceRecord> GetBalanceRecord(string userName)
        {
            StringBuilder strSql = new StringBuilder();
            // The inner join yields an empty list both for a member with no records and for an
            // unknown user name.
            strSql.Append("select ubr.* from dbo.UserInfor ui inner join dbo.UserBalanceRecord ubr on ui.UserID=ubr.UserID ");
            strSql.Append("where userName=@userName ");
            // Highest ID first; the list is read straight from the table, not from the procedures
            // that write to it.
            strSql.Append("order by ID desc ");

            SqlParameter[] parms = new SqlParameter[] { new SqlParameter("@userName", userName) };
            return SqlGateway.SqlGateway.CreateInstance().Select<UserBalanceRecord>(strSql.ToString(), CommandType.Text, parms);
        }

        /// <summary>
        /// 获取UserInfo下相应具体的一个会员积分记录
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public virtual IList<UserScoreRecord> GetScoreRecord(int userID)
        {
            StringBuilder strSql = new StringBuilder();
            // TypeName comes from UserScoreType. The inner join drops any record whose RecordType
            // has no matching TypeID row.
            strSql.Append("select UserScoreRecordID,UserID,Score,IniScore,AfterScore,RecordType,RecordTime,OrderID,TypeName ");
            strSql.Append("from UserScoreRecord usr inner join UserScoreType ust on usr.RecordType=ust.TypeID ");
            // Only records flagged IsChecked='Y' are returned, and with no ORDER BY the order of
            // the list is not guaranteed.
            strSql.Append("where usr.UserID=@userID AND IsChecked='Y'");

            SqlParameter[] parms = new SqlParameter[] { new SqlParameter("@userID", userID) };
            return SqlGateway.SqlGateway.CreateInstance().Select<UserScoreRecord>(strSql.ToString(), CommandType.Text, parms);
        }

        /// <summary>
        /// 设置CPSUserInfo表
        /// </summary>
        /// <returns></returns>
        public virtual int InsertCPSUser(CPSUserInfo cpsItem)
        {
            StringBuilder strSql = new StringBuilder();
            // Copies all seven fields of cpsItem into one new CPSUserInfo row, one parameter per
            // column.
            strSql.Append("INSERT INTO [dbo].[CPSUserInfo] ([IntroducerID],[UserID],[SourceUserID],[SourceURL],[SourceIP],[Type],[VisitDate]) ");
            strSql.Append("VALUES (@IntroducerID, @UserID, @SourceUserID, @SourceURL, @SourceIP, @Type, @VisitDate) ");
            SqlParameter[] parms=new SqlParameter[]{new SqlParameter("@IntroducerID",SqlDbType.Int,4),
                                                 new SqlParameter("@UserID",SqlDbType.Int,4),
                                                 new SqlParameter("@SourceUserID",SqlDbType.VarChar,500),
                                                 new SqlParameter("@SourceURL",SqlDbType.VarChar,500),
                                                 new SqlParameter("@SourceIP",SqlDbType.VarChar,20),
                                                 new SqlParameter("@Type",SqlDbType.TinyInt,2),
                                                 new SqlParameter("@VisitDate",SqlDbType.DateTime)};
            // Values are assigned by array index, so they must stay aligned with the parameter
            // order declared above.
            parms[0].Value = cpsItem.IntroducerID;
            parms[1].Value = cpsItem.UserID;
            parms[2].Value = cpsItem.SourceUserID;
            parms[3].Value = cpsItem.SourceURL;
            parms[4].Value = cpsItem.SourceIP;
            parms[5].Value = cpsItem.Type;
            parms[6].Value = cpsItem.VisitDate;

            return SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(strSql.ToString(), CommandType.Text, parms);
        }

        /// <summary>
        /// 检查联合登录用户是否存在
        /// </summary>
        /// <returns></returns>
        public virtual bool ExistsJointUser(string source, string introducerID)
        {
            StringBuilder strSql = new StringBuilder();
            // Looks up by the external login id (JoinLoginUserId) and source, not by the local
            // member id. The introducerID argument is the value compared against that column.
            strSql.Append(" select id from JointLoginUser where [Source]=@source and JoinLoginUserId=@JoinLoginUserId ");
            SqlParameter[] parms = new SqlParameter[]{new SqlParameter("@source",SqlDbType.VarChar,100),
                                                 new SqlParameter("@JoinLoginUserId",SqlDbType.VarChar,100)};
            parms[0].Value = source;
            parms[1].Value = introducerID;

            // Only a positive id counts as a match; a result of zero or below reports that the
            // joint user does not exist.
            int jointUserId = SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<int>(strSql.ToString(), CommandType.Text, parms);
            if (jointUserId <= 0)
                return false;
            return true;
        }

        /// <summary>
        /// 检查用户是否已有该来源的联合登录记录
        /// </summary>
        /// <returns></returns>
        public bool CheckJointUser(string source, int userId)
        {
            StringBuilder strSql = new StringBuilder();
            // Same lookup as ExistsJointUser, but keyed on the local UserId. The method is not
            // virtual, so subclasses cannot override it.
            strSql.Append(" select id from JointLoginUser where [Source]=@source and UserId=@UserId ");
            SqlParameter[] parms = new SqlParameter[]{new SqlParameter("@source",SqlDbType.VarChar,100),
                                                 new SqlParameter("@UserId",SqlDbType.VarChar,100)};
            parms[0].Value = source;
            parms[1].Value = userId;

            // As above, only a positive id read back counts as an existing link.
            int jointUserId = SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<int>(strSql.ToString(), CommandType.Text, parms);
            if (jointUserId <= 0)
                return false;
            return true;
        }

        /// <summary>
        /// 设置JoinUser表
        /// </summary>
        /// <param name="source"></param>
        /// <param name="joinLoginUserId"></param>
        /// <param name="userMail"></param>
        /// <param name="realName"></param>
        /// <param name="gender"></param>
        /// <param name="phone"></param>
        /// <param name="mobilePhone"></param>
        public virtual void InsertJointUser(string source, string joinLoginUserId, string userMail,
            string realName, string gender, string phone, string mobilePhone)
        {
            StringBuilder strSql = new StringBuilder();
            // Runs as one batch: it resolves the local member by e-mail into @userID, then inserts
            // the link row.
            strSql.Append("declare @userID int ");
            // If no member has that e-mail, @userID stays NULL and the insert carries a NULL
            // UserID. If several match, the variable takes a value from one of them, with no
            // guaranteed choice.
            strSql.Append("select @userID=Userid from UserInfor where UserEmail=@userMail ");
            strSql.Append(@"insert into JointLoginUser(Source,JoinLoginUserId,UserID,RealName, Email, Phone, MobilePhone) values
(@source,@joinLoginUserId,@userID,@realName,@userMail,@phone,@mobilePhone)");

            // Each null argument is replaced with an empty string. A parameter whose Value is null
            // is not supplied to the batch, so its placeholder would be left undeclared.
            SqlParameter[] parms = new SqlParameter[]{new SqlParameter("@source", source ?? string.Empty),
                                                 new SqlParameter("@joinLoginUserId", joinLoginUserId ?? string.Empty),
                                                 new SqlParameter("@realName", realName ?? string.Empty),
                                                 new SqlParameter("@userMail", userMail ?? string.Empty),
                                                 new SqlParameter("@phone", phone ?? string.Empty),
                                                 new SqlParameter("@mobilePhone", mobilePhone ?? string.Empty)};

            SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(strSql.ToString(), CommandType.Text, parms);
        }

        /// <summary>
        /// 获取CPS优惠券号
        /// </summary>
        /// <returns></returns>
        public virtual string GetCPSPromotionCode(PromotionCode pc)
        {
            // @PromotionCode is the only output and is declared as VarChar 10, so at most ten
            // characters come back from the procedure.
            SqlParameter[] parms = new SqlParameter[]
            {   new SqlParameter("@PromotionCode",SqlDbType.VarChar,10),
                new SqlParameter("@PromotionTitle",SqlDbType.VarChar,50),
                new SqlParameter("@StartTime",SqlDbType.DateTime),
                new SqlParameter("@EndTime",SqlDbType.DateTime),
                new SqlParameter("@UsedLimit",SqlDbType.Int,4),
                new SqlParameter("@PromotionCodeStatus",SqlDbType.TinyInt,2),
                new SqlParameter("@PromotionAmount",SqlDbType.Decimal,10),
                new SqlParameter("@OrderAmount", SqlDbType.Decimal,10),
                new SqlParameter("@OrderRecordDays", SqlDbType.Int),
                new SqlParameter("@OrderRecordSumAmount", SqlDbType.Decimal,10),
                new SqlParameter("@AllowReUsed", SqlDbType.Bit),
                new SqlParameter("@PromotionCodeGroup", SqlDbType.TinyInt),
                new SqlParameter("@PromotionType",SqlDbType.TinyInt)
            };
            // Marked as output so SP_InsertPromotionCode can write the generated code into it. Its
            // value is read only after the call completes.
            parms[0].Direction = ParameterDirection.Output;
            parms[1].Value = pc.PromotionTitle;
            parms[2].Value = pc.StartTime;
            parms[3].Value = pc.EndTime;
            parms[4].Value = pc.UsedLimit;
            parms[5].Value = pc.PromotionCodeStatus;
            parms[6].Value = pc.PromotionAmount;
            parms[7].Value = pc.OrderAmount;
            parms[8].Value = pc.OrderRecordDays;
            parms[9].Value = pc.OrderRecordSumAmount;
            parms[10].Value = pc.AllowReUsed;
            parms[11].Value = pc.PromotionCodeGroup;
            parms[12].Value = pc.PromotionType;

            // Any exception from the call ends in a null return, so callers must handle null.
            try
            {
                SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery("SP_InsertPromotionCode", CommandType.StoredProcedure
                    , parms);
                // If the procedure never sets the output, Value is DBNull, and its ToString()
                // yields an empty string rather than null.
                return parms[0].Value.ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 增加用户积分
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="userScore"></param>
        /// <param name="type"></param>
        public virtual void AddUserScoreRecord(int userID, int userScore, int type)
        {
            // The int score is sent as a Decimal parameter. This overload omits @IsChecked, so the
            // procedure gets no value for it from this path.
            SqlParameter[] parms = new SqlParameter[]{
                                        new SqlParameter("@userID",SqlDbType.Int),
                                        new SqlParameter("@userScore",SqlDbType.Decimal,10),
                                        new SqlParameter("@type",SqlDbType.TinyInt)
                                        };
            parms[0].Value = userID;
            parms[1].Value = userScore;
            parms[2].Value = type;

            // Both AddUserScoreRecord overloads call the same procedure; they differ only in
            // whether @IsChecked is sent.
            SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery("SP_Customer_ManagerCurrSocer", CommandType.StoredProcedure, parms);
        }

        public void AddUserScoreRecord(int userID, int userScore, int type, string IsChecked)
        {
            SqlParameter[] parms = new SqlParameter[]{
                                        new SqlParameter("@userID",SqlDbType.Int),
                                        new SqlParameter("@userScore",SqlDbType.Decimal,10),
                                        new SqlParameter("@type",SqlDbType.TinyInt),
                                        new SqlParameter("@IsChecked",SqlDbType.Char,1)
                                        };
            parms[0].Value = userID;
            parms[1].Value = userScore;
            parms[2].Value = type;
            parms[3].Value = IsChecked;

            SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery("SP_Customer_ManagerCurrSocer", CommandType.StoredProcedure, parms);
        }

        /// <summary>
        /// 用户忘记密码插入找回密码参数
        /// </summary>
        /// <param name="nameORmail"></param>
        /// <param name="guid"></param>
        /// <returns></returns>
        public virtual DataTable RetrievePassword(string nameORmail,string guid)
        {
            // The first parameter's name must match the stored procedure's parameter exactly as
            // spelled here, or the call fails.
            SqlParameter[] parms = new SqlParameter[] { new SqlParameter("@nameOReamil", SqlDbType.VarChar,100),
                                                    new SqlParameter("@guid", SqlDbType.VarChar,50)
            };
            parms[0].Value = nameORmail;
            parms[1].Value = guid;

            // Returns the procedure's first result table only; any further result sets are
            // ignored.
            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet("SP_RetrievePassword_Insert", CommandType.StoredProcedure, parms).Tables[0];
        }

        /// <summary>
        /// 用户效验是否参数是否合法合理
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="effectiveDay"></param>
        /// <returns></returns>
        public virtual DataTable RetrievePassword(string guid,int effectiveDay)
        {
            // Validates a recovery request by its guid; effectiveDay is the exclusive upper bound
            // on the request's age in days.
            SqlParameter[] parms = new SqlParameter[] { new SqlParameter("@guid", SqlDbType.VarChar,50),
                                                    new SqlParameter("@day", SqlDbType.Int,4)};
            parms[0].Value = guid;
            parms[1].Value = effectiveDay;
            
            StringBuilder strSql = new StringBuilder();
            // datediff(day, ...) counts midnight boundaries, not 24-hour spans. With @day = 3, a
            // request made at 23:00 two calendar days ago gives 2 and passes, while one made three
            // calendar days ago gives 3 and is rejected. UpdateDate is null limits matches to
            // requests not yet used.
            strSql.Append("select rp.*,ui.UserName from RetrievePassword rp inner join userinfor ui on rp.UserID=ui.UserID where GUID=@guid and datediff(day,ApplicationDate,getdate())<@day  and UpdateDate is null ");

            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(strSql.ToString(), CommandType.Text, parms).Tables[0];
        }

        /// <summary>
        /// 更新找回密码状态
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="userid"></param>
        /// <returns></returns>
        public virtual bool UpdateRetrievePassword(string guid,int userid)
        {
            SqlParameter[] parms = new SqlParameter[] { new SqlParameter("@guid", SqlDbType.VarChar,50),
                                                    new SqlParameter("@userid",SqlDbType.Int,4)};
            parms[0].Value = guid;
            parms[1].Value = userid;

            StringBuilder strSql = new StringBuilder();
            // The UpdateDate is null condition makes this one-shot: a second call for the same
            // guid and user updates no rows.
            strSql.Append("update RetrievePassword set UpdateDate=getDate() where UserID=@userID and GUID=@guid and UpdateDate is null ");

            // Convert.ToBoolean maps a zero row count to false and any other count, such as 1 or
            // 2, to true.
            return Convert.ToBoolean(SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(strSql.ToString(), CommandType.Text, parms));
        }

        /// <summary>
        /// 激活用户
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="userEmail"></param>
        /// <returns></returns>
        public virtual bool ActivationUser(int userID,string userEmail)
        {
            SqlParameter[] parms = new SqlParameter[] { new SqlParameter("@userID", SqlDbType.Int,4),
                                                    new SqlParameter("@userEmail", SqlDbType.VarChar,100)};
            parms[0].Value = userID;
            parms[1].Value = userEmail;

            StringBuilder strSql = new StringBuilder();
            // The update runs only while IsActivation is still 0. Repeating activation, or a user
            // ID and e-mail pair that does not match, changes no rows.
            strSql.Append("  if(Exists(select * from UserInfor where UserID=@userID and UserEmail=@userEmail and IsActivation=0)) ");
            strSql.Append("  	update UserInfor set IsActivation=1 where UserID=@userID and UserEmail=@userEmail ");
            // A zero or negative count from the gateway is reported as not activated.
            if (SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(strSql.ToString(), CommandType.Text, parms) <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 根据用户id查询用户名
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public string GetUserName(int userID)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select UserName from UserInfor where UserID=@UserID");
            // Returns the scalar the gateway reads for UserName, typed as string.
            return SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<string>(strSql.ToString(), CommandType.Text, new SqlParameter[] { new SqlParameter("@UserID", userID) });
        }

        /// <summary>
        /// 根据用户名检查用户是否允许登录
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public bool CheckLogin(string userName)
        {
            StringBuilder strSql = new StringBuilder();
            // distinct collapses duplicate labels. If several rows for the name carry different
            // labels, which one the scalar read returns is not guaranteed.
            strSql.Append("select distinct UserLabel from UserInfor where UserName=@UserName");
            char label = SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<char>(strSql.ToString(), CommandType.Text, new SqlParameter[] { new SqlParameter("@UserName", userName) });
            // Only the label 'b' blocks login; any other value read back allows it.
            if (label == 'b')
                return false;
            return true;
        }
        /// <summary>
        /// 根据用户id查询当前积分
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public decimal GetScoreNow(int userID)
        {
            StringBuilder strSql = new StringBuilder();
            // Reads the stored point balance straight from the member row rather than summing
            // UserScoreRecord, so it is independent of the IsChecked filter used by
            // GetScoreRecord.
            strSql.Append("select  CurrSocer from UserInfor where UserID=@UserID");
            return SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<decimal >(strSql.ToString(), CommandType.Text, new SqlParameter[] { new SqlParameter("@UserID", userID) });
        }
    }
}
