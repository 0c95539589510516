/*
 * Flattens entity objects into a string-keyed record of property values, with getters that turn
 * null or DBNull values into defaults. AddEntity reads every public property through reflection
 * and stores each value under "TypeName.PropertyName". Each type's property list is cached in a
 * static dictionary that all records share.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Dalravik.DB.Entity;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Dalravik.Framework
{
    public class DataViewRecord : SerializationDictionary<string, object>
    {
        protected static Dictionary<Type, PropertyInfo[]> EntityPropertyInfo;
        protected static object _syncLock;

        static DataViewRecord()
        {
            _syncLock = new object();
            EntityPropertyInfo = new Dictionary<Type, PropertyInfo[]>();
        }

        public void AddEntity<T>(T ent) where T : DB.Entity.EntityBase
        {
            // typeof(T) is the compile-time type, so a derived entity passed as its base type adds
            // only the base type's properties, keyed by the base type's name.
            Type entityType = typeof(T);
            PropertyInfo[] propertyCache = null;
            // The shared cache is read and filled under the lock only.
            lock (_syncLock)
            {
                if (EntityPropertyInfo.ContainsKey(entityType) == false)
                {
                    propertyCache = entityType.GetProperties();
                    EntityPropertyInfo.Add(entityType, propertyCache);
                }
                propertyCache = EntityPropertyInfo[entityType];
            }
            for (int i = 0; i < propertyCache.Length; i++)
            {
                string fieldName = propertyCache[i].Name;
                string dicKey = entityType.Name + "." + fieldName;
                object dicValue = propertyCache[i].GetValue(ent, null);
                // Keys for one entity type are fixed, so adding two entities of the same type to
                // one record throws on the duplicate key; a Girl's VoteNum property lands under
                // "Girl.VoteNum".
                this.Add(dicKey, dicValue);
            }
        }

        #region 安全的取值函数 ValueSet

        /// <summary>
        /// 取得Value
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public T GetValue<T>(string field) where T : struct
        {
            T t;
            t = default(T);
            Object dobj = this[field];
            // Null and DBNull both give default(T), such as 0 for int. Other values go through
            // Convert.ChangeType, so a stored decimal 3.0 comes back as int 3, while a value that
            // cannot convert throws. A field that is not present throws in the indexer above.
            if (dobj == null || dobj == DBNull.Value) return t;
            t = (T)Convert.ChangeType(dobj, typeof(T));
            return t;
        }
        /// <summary>
        /// 采用ToString到string类型的字段，应该使用该方法以避免潜在的类型不匹配锁带来的错误
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public string ToSafeString(string field)
        {
            Object dobj = this[field];
            if (dobj == null || dobj == DBNull.Value) return String.Empty;
            return dobj.ToString();
        }
        /// <summary>
        /// 采用ToString到string类型的字段，应该使用该方法以避免潜在的类型不匹配锁带来的错误，
        /// 获取失败或字段值为空后返回fail
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public string ToSafeString(string field, string fail)
        {
            Object dobj = this[field];
            if (dobj == null || dobj == DBNull.Value) return fail;
            if (dobj.ToString().Trim() == string.Empty)
                return fail;
            return dobj.ToString();
        }
        #endregion
    }
}
