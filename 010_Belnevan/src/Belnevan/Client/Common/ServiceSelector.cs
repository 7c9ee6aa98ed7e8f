/*
 * Picks one implementation out of a set of lazily created services and keeps it for later reads.
 * The first read of Selected resolves it and caches it in a field. It takes the first service
 * whose concrete type's full name contains the preferred text, and otherwise the first service in
 * the list. The setter accepts only an instance that one of the lazies has already created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belnevan.Client.Common.Interfaces;

namespace Belnevan.Client.Common
{
    public class ServiceSelector<T> : IServiceSelector<T> where T : class
    {
        private IList<Lazy<T>> available;
        private string preferred;
        private T selected;

        public T Selected
        {
            get
            {
                // fallback on finding preferred
                if (this.selected == null)
                {
                    // no services configured
                    if (this.available.Count == 0)
                    {
                        throw new InvalidOperationException("Selected service is not configured");
                    }

                    // try prefixed to implementation -- use first match
                    if (string.IsNullOrWhiteSpace(this.preferred) == false)
                    {
                        // Reading i.Value creates each service in list order until one matches, so
                        // every service before the match is created too. Contains is a
                        // case-sensitive substring test: "Sql" matches "App.SqlStore".
                        var selectedByPreferred = available.FirstOrDefault(
                                                      i => i.Value.GetType().FullName.Contains(this.preferred)
                                                  );

                        if (selectedByPreferred != null)
                        {
                            this.selected = selectedByPreferred.Value;
                        }
                    }
                    // fallback -- first configured service
                    if (this.selected == null)
                    {
                        this.selected = available[0].Value;
                    }
                }
                return this.selected;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                else if (available.Any(i => i.IsValueCreated && i.Value == value) == false)
                {
                    // Lazies whose value has not been created yet are skipped, and == compares
                    // references because T is only constrained to class.
                    throw new ArgumentException("Selected item must be contained in Available list");
                }

                this.selected = value;
            }
        }

        public ServiceSelector(IEnumerable<Lazy<T>> services, string preferred)
        {
            this.preferred = preferred;
            this.selected = null;
            // Null services become an empty list, so the constructor succeeds and Selected throws
            // on first read; ToList copies the sequence, so later changes to the source are not
            // seen.
            this.available = new System.Collections.ObjectModel.ReadOnlyCollection<Lazy<T>>((services ?? Enumerable.Empty<Lazy<T>>()).ToList());
        }

        /// <summary>
        /// Enumerate the available concrete services.
        /// </summary>
        public IEnumerable<T> Available
        {
            get
            {
                // Enumerating creates every service, and Lazy returns the same instances on later
                // enumerations.
                return this.available.Select(i => i.Value);
            }
        }
    }
}
