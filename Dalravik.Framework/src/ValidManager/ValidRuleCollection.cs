/*
 * Keys ValidRule items by Key, so rules are found by control key and a duplicate key throws on
 * add.
 */
using System.Collections.ObjectModel;

namespace Dalravik.Framework.ValidManager
{
    /// <summary>
    /// 规则集合
    /// </summary>
    public class ValidRuleCollection
        : KeyedCollection<string, ValidRule>
    {

        protected override string GetKeyForItem(ValidRule item)
        {
            return item.Key;
        }
    }
}
