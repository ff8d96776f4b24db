/*
 * Places a property in a group. The three-argument form defines the group as a tab with a title
 * and order and sets IsGroup, while the key-only form only refers to the group.
 */
using System;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Common", true)]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class GroupAttribute : BaseFieldAttribute
    {
        public GroupAttribute(string key, string title, int order)
        {
            Field.GroupKey = key;
            Field.GroupTitle = title;
            Field.GroupOrder = order;
            Field.GroupComponentType = ComponentType.Tab;
            Field.IsGroup = true;
        }

        public GroupAttribute(string groupKey)
        {
            Field.GroupKey = groupKey;
        }
    }

}
