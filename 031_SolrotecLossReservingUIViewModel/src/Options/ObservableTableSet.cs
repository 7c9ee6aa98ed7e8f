/*
 * Keeps a set of table ids that falls back to a default set until it is first changed, and exposes
 * it as a collection of catalog references. Reads go through Source, which uses the explicit ids,
 * else the defaults, else a shared empty set. Every change goes through Local, which first copies
 * the defaults into a new explicit set. Entries are stored by RPID and turned back into references
 * through Catalog when enumerated or copied. Reset drops the explicit set so the defaults apply
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Prirebex.Model;
using Solrotec.ReservePro.Services;
using Belnevan.Client.Common.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel.Options
{
   public class ObservableTableSet : IObservableTableSet
   {
      public ObservableTableSet(IEnumerable<int> ids = null)
      {
         // A null list leaves the set in default mode. An empty list gives an explicit empty set,
         // so IsDefault is false.
         if (ids != null)
         {
            _tableIds = new HashSet<int>(comparer);
            foreach (var id in ids)
            {
               _tableIds.Add(id);
            }
         }
      }

      public IObjectDefinitionManager Catalog { get; set; }

      public IEnumerable<int> Default
      {
         get => _default?.AsEnumerable();
         // The ids are copied, so later changes to the passed sequence are not seen. Defaults only
         // affect reads while no explicit set exists, because Local copies them just once.
         set
         {
            if (value == null)
            {
               _default = null;
            }
            else
            {
               _default = new HashSet<int>(comparer);
               foreach (var id in value)
               {
                  _default.Add(id);
               }
            }
         }
      }

      public bool IsDefault => _tableIds == null;

      private static HashSet<int> empty = new HashSet<int>();

      private HashSet<int> Source => _tableIds ?? _default ?? empty;

      private HashSet<int> Local => GetLocalStore();

      private HashSet<int> GetLocalStore()
      {
         // This copy runs once per default period. After it, _tableIds is non-null, and later
         // calls return the same set until Reset.
         if (_tableIds == null)
         {
            var local = new HashSet<int>(comparer);
            if (_default != null)
            {
               foreach (var id in _default)
               {
                  local.Add(id);
               }
            }
            _tableIds = local;
         }
         return _tableIds;
      }

      private HashSet<int> _tableIds;

      private HashSet<int> _default;

      private static readonly IEqualityComparer<int> comparer = new ReserverProIdComparer();

      private readonly Subject<TableSetUpdate> _updated = new Subject<TableSetUpdate>();

      private static int GetId(CatalogItemReference cr) => cr.RPID;

      /// <summary>
      /// Only SymmetricExceptWith and ExceptWith publish updates. IntersectWith, UnionWith, Add,
      /// Remove and Clear change the ids without notifying subscribers.
      /// </summary>
      public IObservable<TableSetUpdate> Updated => _updated.AsObservable();

      private void FireCollectionChanged(IEnumerable<CatalogItemReference> added, IEnumerable<CatalogItemReference> removed)
      {
         _updated.OnNext(new TableSetUpdate(added, removed));
      }

      public bool SetEquals(IEnumerable<CatalogItemReference> other)
      {
         return Source.SetEquals(other.Select(GetId));
      }
      public bool Overlaps(IEnumerable<CatalogItemReference> other)
      {
         return Source.Overlaps(other.Select(GetId));
      }

      public bool IsProperSubsetOf(IEnumerable<CatalogItemReference> other)
      {
         return Source.IsProperSubsetOf(other.Select(GetId));
      }

      public bool IsProperSupersetOf(IEnumerable<CatalogItemReference> other)
      {
         return Source.IsProperSupersetOf(other.Select(GetId));
      }

      public bool IsSupersetOf(IEnumerable<CatalogItemReference> other)
      {
         return Source.IsSupersetOf(other.Select(GetId));
      }

      public bool IsSubsetOf(IEnumerable<CatalogItemReference> other)
      {
         return Source.IsSubsetOf(other.Select(GetId));
      }

      public virtual void SymmetricExceptWith(IEnumerable<CatalogItemReference> other)
      {
         var removed = new Dictionary<int, CatalogItemReference>(comparer);
         var added = new Dictionary<int, CatalogItemReference>(comparer);

         // The filter is evaluated lazily, so an RPID already handled in this call is skipped.
         // With {1,2} and other [2,3,3], 2 is removed, 3 is added once and the second 3 is
         // ignored, leaving {1,3}.
         foreach (var s in other.Where(a => !removed.ContainsKey(a.RPID) && !added.ContainsKey(a.RPID)))
         {
            if (Local.Contains(s.RPID))
            {
               Local.Remove(s.RPID);
               removed.Add(s.RPID, s);
            }
            else
            {
               Local.Add(s.RPID);
               added.Add(s.RPID, s);
            }
         }

         FireCollectionChanged(added.Values.ToList(), removed.Values.ToList());
      }

      public virtual void ExceptWith(IEnumerable<CatalogItemReference> other)
      {
         var removed = new Dictionary<int, CatalogItemReference>(comparer);
         foreach (var s in other)
         {
            // Remove returns false for an id that is absent or already removed, so a duplicate
            // reference never reaches removed.Add a second time.
            if (Local.Remove(s.RPID))
            {
               removed.Add(s.RPID, s);
            }
         }
         // The added list is passed as null here rather than as an empty list.
         FireCollectionChanged(null, removed.Values.ToList());
      }

      public virtual void IntersectWith(IEnumerable<CatalogItemReference> other)
      {
         Local.IntersectWith(other.Select(GetId));
      }

      public virtual void UnionWith(IEnumerable<CatalogItemReference> other)
      {
         Local.UnionWith(other.Select(GetId));
      }

      public virtual bool Add(CatalogItemReference item)
      {
         return Local.Add(item.RPID);
      }

      public virtual bool IsReadOnly => false;

      public int Count => Source.Count;

      public virtual bool Remove(CatalogItemReference item)
      {
         return Local.Remove(item.RPID);
      }

      void ICollection<CatalogItemReference>.CopyTo(CatalogItemReference[] array, int arrayIndex)
      {
         // Ids that Catalog cannot resolve are left out, and all ids are left out when Catalog is
         // null, so fewer items than Count can be copied.
         Source.Select(Lookup).Where(a => a != null).ToList().CopyTo(array, arrayIndex);
      }

      public bool Contains(CatalogItemReference item)
      {
         return Source.Contains(item.RPID);
      }

      public virtual void Clear()
      {
         // Clearing goes through Local, so the set ends empty and explicit with IsDefault false.
         // Reset instead returns the set to the defaults.
         Local.Clear();
      }

      public void Reset()
      {
         _tableIds = null;
      }

      void ICollection<CatalogItemReference>.Add(CatalogItemReference item)
      {
         Add(item);
      }

      public IEnumerator<CatalogItemReference> GetEnumerator()
      {
         // Unresolvable ids are skipped here too, so enumeration can yield fewer items than Count
         // reports.
         return Source.Select(Lookup).Where(a => a != null).GetEnumerator();
      }
      CatalogItemReference Lookup(int id) => Catalog?.GetCatalogEntry(id)?.CatalogRef;

      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
      {
         return GetEnumerator();
      }
   }
}
