/*
 * Reads area rows through the shared SqlGateway instance: whole-table and filtered lists come back
 * as Areas objects, a single area is looked up by id, and a detail DataSet comes from a stored
 * procedure. Every query is parameterized except the whole-table read, which takes no parameters.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Dalravik.DB.Entity;
using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Service
{
	/// <summary>
	/// 地区表服务类<br /> 
	///	<br /> 
	///	代码生成时间：2010/8/25 21:02:07
	/// </summary>
    public class AreasService : ServiceBase
    {
        /// <summary>
        /// 返回所有地区信息列表
        /// </summary>
        /// <returns>所有地区信息列表</returns>
        public virtual IList<Areas> Areas()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("SELECT * FROM Areas ");
            // Returns every column of every row, unfiltered and in no specified order.
            return SqlGateway.SqlGateway.CreateInstance().Select<Areas>(strSql.ToString(),CommandType.Text, new SqlParameter[]{});
        }

		/// <summary>
		/// 返回根据树状结构表的编号的查出相应的地区信息
		/// </summary>
		/// <param name="parentID">树状结构表的编号</param>
		/// <returns>详细地区信息</returns>
        public virtual IList<Areas> GetAreaList(int level, int parentID)
        {
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@Level",SqlDbType.Int,4),
                new SqlParameter("@parentID",SqlDbType.Int,4)
            };
            parameters[0].Value = level;
            parameters[1].Value = parentID;

            // Only rows matching both the level and the parent are returned; for example level 2
            // with parent 5 lists the level-2 areas under area 5.
            string cmdText = "select AreaID, AreaName, AreaLevel, ParentID,AreaDetail from Areas where AreaLevel=@Level and parentID=@parentID";
            return SqlGateway.SqlGateway.CreateInstance().Select<Areas>(cmdText,CommandType.Text, parameters);
        }

		/// <summary>
		/// 根据树状结构表的编号的查出相应的地区信息
		/// </summary>
		/// <param name="areaID">树状结构表的编号</param>
		/// <returns>详细地区信息</returns>
        public virtual Areas GetArea(int areaID)
        {    
           
                StringBuilder strSql = new StringBuilder();
                strSql.Append("SELECT * FROM Areas WHERE AreaID = @AreaID");
                // Filters on AreaID through a parameter and maps the matching row with
                // SelectSingle.
                return SqlGateway.SqlGateway.CreateInstance().SelectSingle<Areas>(strSql.ToString(), CommandType.Text, new SqlParameter("@AreaID", areaID));
        }

		/// <summary>
		/// 根据树状结构表的编号的查出所有地区的详细信息
		/// </summary>
		/// <param name="areaID">树状结构表的编号</param>
		/// <returns>详细地区信息</returns>
        public virtual DataSet GetUserAreaDetail(int areaID)
        {
            
            string cmdText = "SP_Areas_Detail";
            // Runs the SP_Areas_Detail stored procedure with the id bound to @areasID; the result
            // sets it returns come back together in one DataSet.
            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(cmdText, CommandType.StoredProcedure, new SqlParameter("@areasID",areaID));
        }
    }
}
