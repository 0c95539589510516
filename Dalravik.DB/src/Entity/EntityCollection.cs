/*
 * Builds a keyed list of entities from a data reader. Each entity is indexed by its own Key
 * string, so items can be found by key as well as by position.
 */
using System.Data.SqlClient;

namespace Dalravik.DB.Entity
{
    /// <summary>
    /// 实体集合定义。
    /// </summary>
    /// <typeparam name="T">EntityBase的子类型。</typeparam>
    public class EntityCollection<T> : System.Collections.ObjectModel.KeyedCollection<string, T> where T : EntityBase
    {
        /// <summary>
        /// 根据给的SqlDataReader返回一个实体集合。
        /// </summary>
        /// <param name="reader">SqlDataReader。</param>
        /// <returns>一个实体集合。</returns>
        public static EntityCollection<T> CreateCollection(SqlDataReader reader)
        {
            EntityCollection<T> ec = new EntityCollection<T>();

            // Consumes the reader to its end. An empty result gives an empty collection, and the
            // reader is not closed here.
            while (reader.Read())
            {
                T t = EntityBase.CreateEntity<T>(reader);
                // Add goes through GetKeyForItem, so two rows with the same key, such as two
                // "DeliverID:3" rows, make KeyedCollection throw an ArgumentException.
                ec.Add(t);
            }

            return ec;
        }

        /// <summary>
        /// 从实体集合EC添加EntityBase。
        /// </summary>
        /// <param name="item">EntityBase。</param>
        protected override string GetKeyForItem(T item)
        {
            return item.Key;
        }
    }
}
