/*
 * Reads CPS partner records and records orders credited to a partner. Both methods send plain SQL
 * through a new SqlGateway instance. The insert batch also runs a stored procedure for the same
 * order, so one call writes the CPSOrders row and whatever that procedure adds.
 */
using System.Data;
using System.Text;
using System.Data.SqlClient;

using Dalravik.DB.SqlGateway;
using Dalravik.DB.Entity;


namespace Dalravik.DB.Service {
    public class CPSPartnerService : ServiceBase {

        /// <summary>
        /// 获取指定厂商的信息
        /// </summary>
        /// <param name="partnerID">厂商ID</param>
        /// <returns></returns>
        public virtual DataRow GetPartnerInfo(int partnerID) {
            string strSQL = "select * from CPSPartner where PartnerID=@partnerID ";
            // Returns the first matching row, or null when the partner ID has no row, so callers
            // must check for null.
            DataTable dtTable = SqlGateway.SqlGateway.CreateInstance().SelectDataSet(strSQL, CommandType.Text, new SqlParameter[] { new SqlParameter("@partnerID", partnerID) }).Tables[0];
            if (dtTable.Rows.Count > 0) {
                return dtTable.Rows[0];
            }
            return null;
        }

        /// <summary>
        /// 插入CPS订单信息
        /// </summary>
        /// <param name="coEntity"></param>
        public virtual void InsertCPSOrders(CPSOrders coEntity) {
            StringBuilder sbSQL = new StringBuilder();
            sbSQL.Append("insert into CPSOrders(PartnerID,OrderID,SourceUserID,Ex1,Ex2,Ex3) values(@PartnerID,@OrderID,@SourceUserID,@Ex1,@Ex2,@Ex3) ");
            // Runs right after the insert in the same batch, reusing the same @OrderID value.
            sbSQL.Append("exec SP_CPSOrders_InsertDetail @OrderID ");
            
            // Values are assigned below by array position, so the order of these parameters and
            // the assignment lines must stay in step.
            SqlParameter[] paraList = new SqlParameter[]{
                new SqlParameter("@partnerID",SqlDbType.Int,10),
                new SqlParameter("@OrderID",SqlDbType.Int,10),
                new SqlParameter("@SourceUserID",SqlDbType.VarChar,50),
                new SqlParameter("@Ex1",SqlDbType.VarChar,500),
                new SqlParameter("@Ex2",SqlDbType.VarChar,500),
                new SqlParameter("@Ex3",SqlDbType.VarChar,500)
            };
            paraList[0].Value = coEntity.PartnerID;
            paraList[1].Value = coEntity.OrderID;
            paraList[2].Value = coEntity.SourceUserID;
            paraList[3].Value = coEntity.Ex1;
            paraList[4].Value = coEntity.Ex2;
            paraList[5].Value = coEntity.Ex3;

            SqlGateway.SqlGateway.CreateInstance().SelectDataSet(sbSQL.ToString(), CommandType.Text, paraList);
        }



        public CPSPartnerService() {
        }
    }
}
