/*
 * Thin business layer over the user-address service. Each method forwards its arguments to the
 * matching UserAddressService call and returns the result unchanged. It covers add, edit, lookup,
 * listing, delete, area lists and the warehouse for an area. Nothing is validated or cached here,
 * so null entities, missing IDs and empty area names behave exactly as the service treats them.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Dalravik.DB;
using Dalravik.DB.Entity;
using Dalravik.DB.Service;
using Dalravik.Framework.Service;
using System.Xml.Serialization;

namespace Dalravik.Framework.BizModule
{
    public class UserAddressModule:BizModule
    {
        /// <summary>
        /// Created once per module instance through the service factory and shared by all its
        /// methods.
        /// </summary>
        UserAddressService uaService = ServiceFactory.CreateService<UserAddressService>();

        /// <summary>
        /// 添加地址
        /// </summary>
        /// <param name="uaEntity"></param>
        /// <returns></returns>
        public virtual int AddUserAddress(UserAddress uaEntity) 
        {
            return uaService.AddUserAddress(uaEntity);
        }

        /// <summary>
        /// 修改地址
        /// </summary>
        /// <param name="uaEntity"></param>
        /// <returns></returns>
        public virtual UserAddress EditUserAddress(UserAddress uaEntity) 
        {
            // Returns the entity the service gives back after the edit, not the argument passed
            // in.
            return uaService.EditUserAddress(uaEntity);
        }

        /// <summary>
        /// 获取地址信息
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public virtual DataTable GetUserAddress(int userID) 
        {
            // Returns the addresses as a DataTable, while GetAddressList returns typed UserAddress
            // entities for a user.
            return  uaService.GetUserAddress(userID);
        }


        /// <summary>
        /// 获取地址
        /// </summary>
        /// <param name="userAddressID"></param>
        /// <returns></returns>
        public virtual UserAddress GetAddress(int userAddressID) 
        {
            return uaService.GetAddress(userAddressID);
        }

        /// <summary>
        /// 获取某用户地址的列表 
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public virtual IList<UserAddress> GetAddressList(int userID) 
        {
            return uaService.GetAddressList(userID);
        }

        /// <summary>
        /// 删除某条记录
        /// </summary>
        /// <param name="userAddressID"></param>
        /// <returns></returns>
        public virtual int DeleteUserAddress(int userAddressID) 
        {
            return uaService.DeleteUserAddress(userAddressID);
        }

        /// <summary>
        /// 获取地区列表
        /// </summary>
        /// <param name="userAddressID"></param>
        /// <returns></returns>
        public virtual IList<Areas> GetAreasList(int userAddressID) 
        {
             return uaService.GetAreasList(userAddressID);
        }

        /// <summary>
        /// 根据地区获取仓库ID
        /// </summary>
        /// <param name="area"></param>
        /// <returns></returns>
        public virtual int GetAreaWareHouseID(string area) 
        {
            // The warehouse ID comes straight from the service for the area string; this layer
            // adds no fallback for an unknown area.
            return uaService.GetAreaWareHouseID(area);
        }
    }
}
