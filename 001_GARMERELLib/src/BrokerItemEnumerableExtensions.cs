/*
 * Returns the first BrokerItem whose LocaleId matches pk[0] and whose Id matches the trimmed
 * pk[1], both ignoring case, or null when none matches.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace GARMEREL.Lib;

public static class BrokerItemEnumerableExtensions
{
    #region MÉTODOS PÚBLICOS ESTÁTICOS
    public static BrokerItem Find(this IEnumerable<BrokerItem> entries, Object[] pk)
    {
        // An empty sequence returns null before pk is indexed.
        if (!entries.Any())
            return null;

        var locale = Convert.ToString(pk[0]);
        var id = Convert.ToString(pk[1]).Trim();

        return entries.FirstOrDefault(item =>
            item.LocaleId.Equals(locale, StringComparison.InvariantCultureIgnoreCase) &&
            item.Id.Equals(id, StringComparison.InvariantCultureIgnoreCase));
    }
    #endregion
}
