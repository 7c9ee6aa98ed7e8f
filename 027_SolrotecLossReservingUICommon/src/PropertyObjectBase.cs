/*
 * Provides change notification plus an invalidation graph for property objects. AddDependentObject
 * registers another object's context here, so invalidating this object also invalidates that one,
 * and in turn its own dependents. Invalidate clears the cache flag, cascades to every registered
 * context, hands the object to Global.AddToLaundry and then, by default, calls the overridable
 * UpdateSource. Clean raises PropertyChanged with an empty name, which WPF bindings read as all
 * properties changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Solrotec.LossReserving.UI.Common
{
    public abstract class PropertyObjectBase : INotifyPropertyChanged, IDirtyObject
    {
        /// <summary>
        /// Created on first AddContext; the set means each context is registered at most once.
        /// </summary>
        private HashSet<DependencyContext> _contextHash;
        /// <summary>
        /// Cleared by Invalidate; derived classes decide when it becomes true again.
        /// </summary>
        protected bool _isCacheValid = false;
        private DependencyContext _context = null;

        public PropertyObjectBase()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public virtual Type ValueType
        {
            get { return typeof(object); }
        }

        public void AddContext(DependencyContext context)
        {
            if (context != null)
            {
                if (_contextHash == null)
                {
                    _contextHash = new HashSet<DependencyContext>();
                }
                if (!_contextHash.Contains(context))
                {
                    _contextHash.Add(context);
                }
            }
        }

        public void AddDependentObject(PropertyObjectBase depObj)
        {
            // Registers depObj's single, lazily created context, so repeat calls for the same
            // object add nothing.
            AddContext(depObj.GetContext());
        }

        public void Invalidate(bool updateSource = true)
        {
            _isCacheValid = false;
            if (_contextHash != null)
            {
                foreach (DependencyContext context in _contextHash)
                {
                    context.Invalidate();
                }
            }
            // Runs before UpdateSource, and also when updateSource is false.
            Global.AddToLaundry(this);

            if (updateSource) {
                UpdateSource();
            }
        }

        /// <summary>
        /// Holds its object weakly, so being registered as a dependent does not keep it alive; once
        /// it has been collected, invalidating the context does nothing.
        /// </summary>
        private class InternalContext : DependencyContext
        {
            private WeakReference parentRef;
            public InternalContext(PropertyObjectBase parent)
            {
                this.parentRef = new WeakReference(parent);
            }
            public override void Invalidate()
            {
                PropertyObjectBase p = (PropertyObjectBase)parentRef.Target;
                if (p != null)
                {
                    p.Invalidate();
                }
            }
        }

        protected DependencyContext GetContext()
        {
            if (_context == null)
            {
                _context = new InternalContext(this);
            }
            return _context;
        }

        /// <summary>
        /// Empty here; Invalidate calls it unless updateSource is false, so an override runs on
        /// every such invalidation.
        /// </summary>
        public virtual void UpdateSource(object parameter = null)
        {
        }

        public void Clean()
        {
            NotifyPropertyChanged("");
        }
    }
}
