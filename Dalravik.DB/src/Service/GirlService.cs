/*
 * Reads and records votes for beauty-contest entries through SqlGateway. The two list queries
 * return Girl rows with the personal columns blanked to empty strings, plus a vote total from
 * BeautyContestVote and a rank by that total. The second list query counts only votes inside a
 * date window. GetGirl returns one entry with all its details and a rank of 0. InsertVote passes
 * the vote to a stored procedure and returns that procedure's result code. Only entries with
 * isShow=1 are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dalravik.DB.Entity;
using System.Data.SqlClient;
using Dalravik.DB.SqlGateway;
using System.Data;

namespace Dalravik.DB.Service
{
    public class GirlService : ServiceBase
    {
        /// <summary>
        /// 获取美女列表
        /// </summary>
        /// <returns></returns>
        public virtual IList<Girl> GetGirlList()
        {
            StringBuilder sql = new StringBuilder();
            // The empty-string columns give the list the same column names as GetGirl's query
            // while leaving the personal fields blank. RANK() orders by vote total, highest first,
            // and gives ties the same rank with a gap after them: totals 10, 10 and 7 rank 1, 1
            // and 3.
            sql.Append("SELECT distinct bu.BeautyID,UserName,'' Sex,'' Age,'' Education,'' Occupation,'' Nation,'' City,'' Constellation,'' Hobby,'' ActivityContent,PicNum,'' RealName,'' BirthDate,'' IDCard,'' Birthplace,'' Company,'' as HomeAddress,Mobile,'' as Telephone,'' EMail,'' QQ,isnull(VoteSum,0) as 'VoteNum',OrderID ,RANK() OVER (ORDER BY isnull(VoteSum,0) desc) AS 'CurrRank'");
            sql.Append("FROM BeautyContestUser bu ");
            sql.Append("     left join BeautyContestDescription bd on bu.BeautyID=bd.BeautyID ");
            // Votes are summed per entry in a derived table before the join. The left join plus
            // isnull gives an entry with no votes a total of 0 instead of dropping it.
            sql.Append("     left join (select BeautyID,sum(VoteCount) as VoteSum from  BeautyContestVote group by BeautyID) bv on bu.BeautyID=bv.BeautyID ");
            sql.Append("where isShow=1 ");
            return SqlGateway.SqlGateway.CreateInstance().Select<Girl>(sql.ToString(), CommandType.Text, new SqlParameter[0]);
        }


        /// <summary>
        /// 获取美女信息
        /// </summary>
        /// <param name="beautyID"></param>
        /// <returns></returns>
        public virtual Girl GetGirl(int beautyID)
        {
            StringBuilder sql = new StringBuilder();
            // CurrRank is a constant 0 here; no ranking is computed for a single entry.
            sql.Append("SELECT bu.BeautyID,UserName,Sex,Age,Education,Occupation,Nation,City,Constellation,Hobby,bd.Description as 'ActivityContent',PicNum,RealName,BirthDate,IDCard,Birthplace,Company,HomeAddress,Mobile,Telephone,EMail,QQ,isnull(VoteSum,0) as 'VoteNum',OrderID,0 AS 'CurrRank' ");
            sql.Append("FROM BeautyContestUser bu ");
            sql.Append("     left join BeautyContestDescription bd on bu.BeautyID=bd.BeautyID ");
            sql.Append("     left join (select BeautyID,sum(VoteCount) as VoteSum from  BeautyContestVote group by BeautyID) bv on bu.BeautyID=bv.BeautyID ");
            // A hidden entry, one whose isShow is not 1, is filtered out just as an unknown ID
            // would be.
            sql.Append("where bu.BeautyID=@BeautyID and isShow=1 ");

            return SqlGateway.SqlGateway.CreateInstance().SelectSingle<Girl>(sql.ToString(), CommandType.Text, new SqlParameter("@BeautyID", beautyID));
        }

        /// <summary>
        /// 美女投票
        /// </summary>
        /// <param name="beautyID"></param>
        public virtual int InsertVote(int beautyID, int userID, string voteIP)
        {
            SqlParameter[] sqlParams = new SqlParameter[]{
                new SqlParameter("@beautyID", SqlDbType.Int, 4),
                new SqlParameter("@voteIP", SqlDbType.VarChar, 50),
                new SqlParameter("@userID", SqlDbType.Int, 4),
                new SqlParameter("@result", SqlDbType.Int, 4)
            };
            sqlParams[0].Value = beautyID;
            sqlParams[1].Value = voteIP;
            sqlParams[2].Value = userID;
            // @result is an output parameter, so its value is only available after the call below.
            // The procedure must set it, because casting a DBNull value to int throws.
            sqlParams[3].Direction = ParameterDirection.Output;

            SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery("SP_VoteGirl", CommandType.StoredProcedure, sqlParams);

            return (int)sqlParams[3].Value;
        }


        /// <summary>
        /// 获取美女列表
        /// </summary>
        /// <returns></returns>
        public virtual IList<Girl> GetGirlList(DateTime sDate, DateTime eDate)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT distinct bu.BeautyID,UserName,'' Sex,'' Age,'' Education,'' Occupation,'' Nation,'' City,'' Constellation,'' Hobby,'' ActivityContent,PicNum,'' RealName,'' BirthDate,'' IDCard,'' Birthplace,'' Company,'' as HomeAddress,Mobile,'' as Telephone,'' EMail,'' QQ,isnull(VoteSum,0) as 'VoteNum',OrderID ,RANK() OVER (ORDER BY isnull(VoteSum,0) desc) AS 'CurrRank'");
            sql.Append("FROM BeautyContestUser bu ");
            sql.Append("     left join BeautyContestDescription bd on bu.BeautyID=bd.BeautyID ");
            // Both bounds are exclusive, so a vote made exactly at sDate or eDate is not counted.
            // Entries with no votes in the window still appear, with VoteNum 0.
            sql.Append("     left join (select BeautyID,sum(VoteCount) as VoteSum from  BeautyContestVote where votetime < @eDate and votetime > @sDate group by BeautyID) bv on bu.BeautyID=bv.BeautyID ");
            sql.Append("where isShow=1 ");
            SqlParameter[] parms = new SqlParameter[]{
                new SqlParameter("@sDate", SqlDbType.DateTime, 4),
                new SqlParameter("@eDate", SqlDbType.DateTime, 4)
            };
            parms[0].Value = sDate;
            parms[1].Value = eDate;
            return SqlGateway.SqlGateway.CreateInstance().Select<Girl>(sql.ToString(), CommandType.Text, parms);
        }
    }
}
