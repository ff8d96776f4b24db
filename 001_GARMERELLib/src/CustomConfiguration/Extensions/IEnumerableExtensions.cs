/*
 * Overlays one NameValueCollection onto another; ConfigSystem uses it to apply central settings
 * over local ones.
 */
using System.Collections.Specialized;
using System.Linq;

namespace GARMEREL.Lib.CustomConfiguration.Extensions
{
    public static class IEnumerableExtensions
    {
        /// <summary>
        /// Mutates and returns first, where keys from second replace or are added: {a=1,b=2} merged
        /// with {b=9,c=3} gives {a=1,b=9,c=3}. A null second leaves first unchanged.
        /// </summary>
        public static NameValueCollection Merge(this NameValueCollection first, NameValueCollection second)
        {
            if (second == null)
            {
                return first;
            }
            foreach (string key in second)
            {
                if (first.AllKeys.Contains(key))
                {
                    first[key] = second[key];
                }
                else
                {
                    first.Add(key, second[key]);
                }
            }
            return first;
        }
    }
}
