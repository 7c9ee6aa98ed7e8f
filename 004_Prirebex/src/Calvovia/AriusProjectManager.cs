/*
 * Keeps one proxy per trimmed file name ending in .APJ and returns the same proxy on later calls
 * with that name. Disposing the manager disposes every cached non-null proxy.
 */
namespace Calvovia
{
    using System;
    using System.Runtime.InteropServices;
    using System.Collections.Generic;

    internal class AriusProjectManager : IDisposable
    {
        private Dictionary<string, AriusProjectProxy> m_dict;

        public AriusProjectManager()
        {
            this.m_dict = new Dictionary<string, AriusProjectProxy>();
        }

        private void DisposeProjects()
        {
            foreach (KeyValuePair<string, AriusProjectProxy> pair in this.m_dict)
            {
                if (pair.Value != null)
                {
                    pair.Value.Dispose();
                }
            }
        }

        public unsafe AriusProjectProxy GetAPJProject(char* bstrFilename)
        {
            AriusProjectProxy item = null;
            // A null pointer becomes an empty string; otherwise the characters are read up to a
            // terminating null.
            string filename = (bstrFilename == null) ? string.Empty : new string(bstrFilename).Trim();
            int length = filename.Length;
            // The extension check ignores case but the dictionary key does not, so "a.apj" and
            // "A.APJ" get separate proxies. ".APJ" alone (length 4) fails and returns null.
            if (((length > 4) && (string.Compare(filename.Substring(length - 4, 4), ".APJ", true) == 0)) && !this.m_dict.TryGetValue(filename, out item))
            {
                item = new AriusProjectProxy(filename);
                if (item != null)
                {
                    this.m_dict[filename] = item;
                }
            }
            return item;
        }

        /// <summary>
        /// When disposing is false nothing is released.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.DisposeProjects();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
