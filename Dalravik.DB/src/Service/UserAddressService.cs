/*
 * Stores and reads users' delivery addresses in UserAddress through the SQL gateway, using soft
 * deletion: rows are marked IsDelete=1 instead of removed, and the list and lookup reads filter on
 * isDelete=0. Adding or editing an address marked as default first clears the user's current
 * default in the same batch. An edit that changes an identifying field retires the old row and
 * inserts a new one, so callers must take the address ID from the returned entity. Further helpers
 * list the area chain of an address and find a warehouse by area name.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Text;


using Dalravik.DB.Entity;
using Dalravik.DB.SqlGateway;

namespace Dalravik.DB.Service
{
    /// <summary>
    /// Empty base type shared by the service classes; it adds no members.
    /// </summary>
    public class ServiceBase
    {
    }
    public class UserAddressService : ServiceBase
    {
        /// <summary>
        /// 增加收货人地址
        /// </summary>
        public virtual int AddUserAddress(UserAddress uaEntity)
        {
            StringBuilder sql = new StringBuilder();
            // When the new address is the default, the preceding UPDATE clears the user's old
            // default, so after the insert the new row is the only default this batch leaves for
            // that user.
            if (uaEntity.IsDefault)
            {
                sql.Append("update UserAddress set IsDefault=0 where UserID=@UserID and IsDefault=1 ");
            }
            sql.Append("INSERT INTO [UserAddress]([UserID],[AddressTitle],[RealName],[AreaID],[Address],[Telephone],[Cellphone],[ZipCode],[IsDefault],[Email]) ");
            sql.Append("VALUES(@UserID,@AddressTitle,@RealName,@AreaID,@Address,@Telephone,@Cellphone,@ZipCode,@IsDefault,@Email ) ");
            // @@IDENTITY gives the last identity value generated in the session, which the batch
            // returns as the new UserAddressID.
            sql.Append("SELECT @@IDENTITY");

            SqlParameter[] param = new SqlParameter[]
            {
                new SqlParameter("@UserID",SqlDbType.Int,4),
                new SqlParameter("@AddressTitle",SqlDbType.VarChar,100),
                new SqlParameter("@RealName",SqlDbType.VarChar,200),
                new SqlParameter("@AreaID",SqlDbType.Int,4),
                new SqlParameter("@Address",SqlDbType.NVarChar,500),
                new SqlParameter("@Telephone",SqlDbType.VarChar,100),
                new SqlParameter("@Cellphone",SqlDbType.VarChar,100),
                new SqlParameter("@ZipCode",SqlDbType.VarChar,50),
                new SqlParameter("@IsDefault",SqlDbType.Bit,1),
                   new SqlParameter("@Email",SqlDbType.VarChar,50)
            };
            param[0].Value = uaEntity.UserID;
            param[1].Value = uaEntity.AddressTitle;
            param[2].Value = uaEntity.RealName;
            param[3].Value = uaEntity.AreaID;
            param[4].Value = uaEntity.Address;
            param[5].Value = uaEntity.Telephone;
            param[6].Value = uaEntity.Cellphone;
            param[7].Value = uaEntity.ZipCode;
            param[8].Value = uaEntity.IsDefault;
            param[9].Value = uaEntity.Email;

            return SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<Int32>(sql.ToString(), CommandType.Text, param);
        }

        /// <summary>
        /// 编辑收货人地址
        /// </summary>
        public virtual UserAddress EditUserAddress(UserAddress uaEntity)
        {
            StringBuilder sql = new StringBuilder();
            // The default is cleared before the existence check, so when the edit keeps the
            // address default, the current default row is first set to 0 and the flag then goes
            // back to 1 on either the updated row or the newly inserted one.
            if (uaEntity.IsDefault)
            {
                sql.Append("update UserAddress set IsDefault=0 where UserID=@UserID and IsDefault=1 ");
            }
            // Only title, name, area, address, phones and user decide whether the edited row is
            // unchanged. Email, zip code and the default flag are not compared.
            sql.Append("if(not Exists(select * from [UserAddress] where [AddressTitle]=@AddressTitle and [RealName]=@RealName and [AreaID]=@AreaID and [Address]=@Address and [Telephone]=@Telephone and [Cellphone]=@Cellphone and [UserID]=@UserID and [UserAddressID]=@UserAddressID)) ");
            sql.Append("begin ");
            // Changed identifying fields retire the old row by soft delete and insert a fresh
            // copy, so the address gets a new UserAddressID; the SELECT by @@IDENTITY returns that
            // new row, while references to the old ID keep pointing at the retired one.
            sql.Append("update UserAddress set IsDelete=1 ");
            sql.Append("where UserAddressID=@UserAddressID ");
            sql.Append("Insert into UserAddress([UserID],[AddressTitle],[RealName],[AreaID],[Address],[Email],[Telephone],[Cellphone],[ZipCode],[IsDefault]) ");
            sql.Append("values(@UserID,@AddressTitle,@RealName,@AreaID,@Address,@Email,@Telephone,@Cellphone,@ZipCode,@IsDefault) ");
            sql.Append("select * from UserAddress where [UserAddressID] = @@IDENTITY ");
            sql.Append("end ");
            sql.Append("else ");
            sql.Append("begin ");
            // Unchanged identifying fields keep the same row and ID; only the default flag, email
            // and zip code are written in place.
            sql.Append("update UserAddress set IsDefault=@IsDefault,[Email]=@Email,[ZipCode]=@ZipCode  where UserAddressID=@UserAddressID ");
            sql.Append("select * from UserAddress where [UserAddressID] = @UserAddressID ");
            sql.Append("end ");

            // Values are assigned by array index, so this list's order must match the assignments
            // below; here @UserAddressID sits at index 9 and @Email at 10, unlike AddUserAddress,
            // where @Email is at 9.
            SqlParameter[] param = new SqlParameter[]
            {
                new SqlParameter("@UserID",SqlDbType.Int,4),
                new SqlParameter("@AddressTitle",SqlDbType.VarChar,100),
                new SqlParameter("@RealName",SqlDbType.VarChar,200),
                new SqlParameter("@AreaID",SqlDbType.Int,4),
                new SqlParameter("@Address",SqlDbType.NVarChar,500),
                new SqlParameter("@Telephone",SqlDbType.VarChar,100),
                new SqlParameter("@Cellphone",SqlDbType.VarChar,100),
                new SqlParameter("@ZipCode",SqlDbType.VarChar,50),
                new SqlParameter("@IsDefault",SqlDbType.Bit,1),
                new SqlParameter("@UserAddressID",SqlDbType.Int,4),
                new SqlParameter("@Email",SqlDbType.VarChar,50)
            };
            param[0].Value = uaEntity.UserID;
            param[1].Value = uaEntity.AddressTitle;
            param[2].Value = uaEntity.RealName;
            param[3].Value = uaEntity.AreaID;
            param[4].Value = uaEntity.Address;
            param[5].Value = uaEntity.Telephone;
            param[6].Value = uaEntity.Cellphone;
            param[7].Value = uaEntity.ZipCode;
            param[8].Value = uaEntity.IsDefault;
            param[9].Value = uaEntity.UserAddressID;
            param[10].Value = uaEntity.Email;

            // Either branch ends in one SELECT of a single row, which SelectSingle maps into the
            // returned entity.
            return SqlGateway.SqlGateway.CreateInstance().SelectSingle<UserAddress>(sql.ToString(), CommandType.Text, param);
        }

        /// <summary>
        /// 取出增加收货人地址
        ///	</summary>
        public virtual DataTable GetUserAddress(int userID)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT UserAddressID, UserID, AddressTitle, RealName, ua.AreaID, Address, Telephone, Cellphone, ZipCode, IsDefault,AreaDetail,Email ");
            // The inner join with Areas adds AreaDetail and drops any address whose AreaID has no
            // Areas row.
            sql.Append("FROM  UserAddress ua inner join dbo.Areas a on ua.AreaID=a.AreaID ");
            sql.Append("Where UserID=@UserID and isDelete=0 ");
            SqlParameter[] param = new SqlParameter[]
            {
                new SqlParameter("@UserID",userID)
            };
            return SqlGateway.SqlGateway.CreateInstance().SelectDataSet(sql.ToString(), CommandType.Text, param).Tables[0];
        }
        /// <summary>
        /// 根据ID取出收货人地址
        /// </summary>
        public virtual UserAddress GetAddress(int addressID)
        {
            // A soft-deleted address yields no row, just as an unknown ID does.
            string strSql = "select * from UserAddress where UserAddressID = @UserAddressID and isDelete=0 ";
            SqlParameter[] param = new SqlParameter[] { 
                new SqlParameter("@UserAddressID",addressID)
            };
            return SqlGateway.SqlGateway.CreateInstance().SelectSingle<UserAddress>(strSql, CommandType.Text, param);
        }

        /// <summary>
        /// 取得用户地址列表
        /// </summary>
        public virtual IList<UserAddress> GetAddressList(int userID)
        {
            // Only live addresses are listed; unlike GetUserAddress there is no join, so addresses
            // whose AreaID has no Areas row are still included.
            string strSql = "select * from UserAddress where UserID = @UserID and isDelete=0 ";
            SqlParameter[] param = new SqlParameter[] { 
                new SqlParameter("@UserID",userID)
            };
            return SqlGateway.SqlGateway.CreateInstance().Select<UserAddress>(strSql, CommandType.Text, param);
        }

        /// <summary>
        /// 删除地址
        /// </summary>
        public virtual int DeleteUserAddress(int userAddressID)
        {
            StringBuilder strSql = new StringBuilder();
            // Soft delete: the row stays, and the list and lookup methods here skip it through
            // their isDelete=0 filter.
            strSql.Append("update dbo.UserAddress set IsDelete=1 where UserAddressID=@uaID ");
            return SqlGateway.SqlGateway.CreateInstance().ExecuteNonQuery(strSql.ToString(), CommandType.Text, new SqlParameter("@uaID", userAddressID));
        }

        /// <summary>
        /// 取得收货人指定地址
        /// </summary>
        public virtual IList<Areas> GetAreasList(int userAddressID)
        {
            StringBuilder strSql = new StringBuilder();
            // AreaLevel, ParentID and AreaDetail are returned as empty strings to fill the Areas
            // shape, while the ordering still uses the function's own AreaLevel column.
            strSql.Append("select AreaID,AreaName,'' as AreaLevel,'' as ParentID,'' as AreaDetail from dbo.f_GetUserAddressParentArea(@uaID) pa order by pa.AreaLevel");
            return SqlGateway.SqlGateway.CreateInstance().Select<Areas>(strSql.ToString(), CommandType.Text, new SqlParameter("@uaID", userAddressID));
        }

        /// <summary>
        /// 根据地区取仓库
        /// </summary>
        /// <param name="area"></param>
        /// <returns></returns>
        public virtual int GetAreaWareHouseID(string area)
        {
            StringBuilder strSql = new StringBuilder();
            // LIKE with % on both sides matches area names that contain the text anywhere; a null
            // area is sent as an empty string, so the pattern becomes '%%' and matches every
            // non-null AreaName, and a % or _ inside area also acts as a wildcard.
            strSql.Append("select WareHouseID from Areas where AreaName like '%' + @area + '%'");

            return SqlGateway.SqlGateway.CreateInstance().ExecuteScalar<int>(strSql.ToString(), CommandType.Text, new SqlParameter("@area", area ?? string.Empty));
        }
    }
}
