/*
 * Holds SqlParameter objects that can also be looked up by ParameterName; adding a second
 * parameter with the same name throws.
 */
using System.Data.SqlClient;
using System.Collections.ObjectModel;

namespace Dalravik.DB.SqlGateway
{/// <summary>
    /// 集合中附带了一个字典。这个字典的键值为集合中元素的键值。
    /// </summary>
    public class DbSqlParamterCollection : KeyedCollection<string, SqlParameter>
    {
        protected override string GetKeyForItem(SqlParameter item)
        {
            return item.ParameterName;
        }
    }
}
