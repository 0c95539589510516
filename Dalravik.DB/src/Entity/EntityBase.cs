/*
 * Base for row-mapped entities: CreateEntity builds a T through its parameterless constructor,
 * then lets that subclass's Refactoring fill it from the reader's current row.
 */
using System;
using System.Data.SqlClient;

namespace Dalravik.DB.Entity
{
    /// <summary>
    /// 实体基类
    /// </summary>
    public abstract class EntityBase
    {
        public abstract string Key { get; }

        internal abstract string Table { get; }

        protected abstract void Refactoring(SqlDataReader reader);

        public static T CreateEntity<T>(SqlDataReader reader) where T : EntityBase
        {
            T entity = Activator.CreateInstance<T>();
            entity.Refactoring(reader);
            return entity;
        }
    }
}
