/*
 * Keeps one instance of T per session token. The instances live in a ConcurrentDictionary that is
 * stored in the current AppDomain's data slot, named by a GUID that each container creates for
 * itself. SessionId reads the token from the thread's principal, and AddItem and CurrentItem use
 * that token as the dictionary key. CleanAll and UpdateData null the slot, and the next AddItem
 * then builds a fresh dictionary.
 */
using System;
using System.Collections.Concurrent;

namespace GARMEREL.Lib
{
    public class AppDomainContainer<T> where T : class
    {
        public AppDomainContainer()
        {
            // A new GUID per instance means two containers never share a slot, even for the same
            // T.
            InternalId = Guid.NewGuid().ToString();
            // Storing the dictionary right away means AppDomainDic is non-null until CleanAll or
            // UpdateData clears the slot.
            AppDomainDic = new ConcurrentDictionary<string, T>();
        }

        public virtual bool SomethingRegisteredAtAll
        {
            // When the slot is null, the lifted comparison null > 0 is false, so this reports
            // nothing registered.
            get => AppDomainDic?.Count > 0;
        }

        public virtual bool SomethingRegistered
        {
            get => CurrentItem != null;
        }

        public string InternalId { get; set; }

        public virtual string SessionId
        {
            // Any other principal, or none, gives an empty string, and CurrentItem then returns
            // null.
            get => System.Threading.Thread.CurrentPrincipal is CorporePrincipal 
                ? ((CorporePrincipal)System.Threading.Thread.CurrentPrincipal).UnitTestsSessionToken 
                : string.Empty;
        }

        protected ConcurrentDictionary<string, T> AppDomainDic
        {
            get
            {
                // GetData returns null after CleanAll or UpdateData have set the slot to null.
                var data = AppDomain.CurrentDomain.GetData(InternalId);
                if (data == null)
                    return null;
                else
                    return (ConcurrentDictionary<string, T>)data;
            }

            set
            {
                AppDomain.CurrentDomain.SetData(InternalId, value);
            }
        }

        public T CurrentItem
        {
            get
            {
                if (AppDomainDic != null && !string.IsNullOrEmpty(SessionId))
                {
                    if (AppDomainDic.ContainsKey(SessionId))
                        return AppDomainDic[SessionId];
                }

                return default(T);
            }
        }

        public T AddItem()
        {
            var item = Activator.CreateInstance<T>();
            // If the slot was cleared, a new dictionary is built here and stored back only once
            // the add succeeds.
            var cpy = this.AppDomainDic ?? new ConcurrentDictionary<string, T>();
            if (cpy.TryAdd(SessionId, item))
            {
                AppDomainDic = cpy;
                return item;
            }
            else
                return cpy[SessionId];
        }

        public virtual void CleanAll()
        {            
            AppDomainDic?.Clear();
            AppDomain.CurrentDomain.SetData(InternalId, null);
        }

        protected void UpdateData()
        {
            // This nulls the slot without clearing the dictionary, which is the second half of
            // what CleanAll does.
            AppDomain.CurrentDomain.SetData(InternalId, null);
        }

        public virtual void CleanItem() { }
    }
}
