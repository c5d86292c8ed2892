/*
 * Property attribute with no data. It only marks the field it is applied to.
 */
using UnityEngine;

namespace UnityToolbag
{
    public class SortableArrayAttribute : PropertyAttribute
    {
        public SortableArrayAttribute()
        {
        }
    }
}
