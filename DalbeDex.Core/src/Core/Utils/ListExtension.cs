/*
 * Adds a null-or-empty check for any non-generic IList.
 */
using System.Windows.Controls;
using System.Collections;

namespace DalbeDex.Core.Utils
{
    public static class ListExtension
    {
        #region CanNotifyBase extensions

        public static bool IsNullOrEmtpy(this IList list)
        {
            // A null list counts as empty, so callers need no separate null check.
            return list == null || list.Count == 0;
        }

        #endregion
    }
}
