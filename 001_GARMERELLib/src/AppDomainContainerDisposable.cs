/*
 * Adds disposal for items that implement IDisposable. CleanAll disposes every stored item before
 * the base clears the slot, while CleanItem disposes only the current session's item and leaves it
 * in the dictionary.
 */
using System;
using System.Collections.Concurrent;

namespace GARMEREL.Lib
{
    public class AppDomainContainerDisposable<T> : AppDomainContainer<T> where T: class, IDisposable
    {
        public override void CleanAll()
        {
            foreach (var kvp in AppDomainDic)
            {
                kvp.Value?.Dispose();
            }

            base.CleanAll();
        }

        public override void CleanItem()
        {
            CurrentItem?.Dispose();
        }
    }
}
