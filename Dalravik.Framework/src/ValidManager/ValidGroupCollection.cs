/*
 * Keys ValidGroup items by Name, so groups are found by name and adding a second group with the
 * same name throws.
 */
using System.Collections.ObjectModel;

namespace Dalravik.Framework.ValidManager
{
    /// <summary>
    /// 校验分组集合
    /// </summary>
    public class ValidGroupCollection
        : KeyedCollection<string, ValidGroup>
    {

        protected override string GetKeyForItem(ValidGroup item)
        {
            return item.Name;
        }
    }
}
