/*
 * Wraps one loaded project behind a text command channel. Each public method builds a command name
 * and, where needed, an ArrayList of arguments, then passes them to
 * PrirebexProjectProxyImpl.SendCommand. Most query methods then cast the object that the call
 * fills in to the expected type. The constructor loads the project by path, so a proxy exists only
 * if loading succeeded. AriusProjectManager creates these proxies and disposes them, which
 * releases the command channel.
 */
namespace Calvovia
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;

    internal class AriusProjectProxy : IDisposable
    {
        /// <summary>
        /// Set in the constructor and nulled by ReleaseImpl; every command goes through it, so no
        /// method may be called after Dispose.
        /// </summary>
        private PrirebexProjectProxyImpl m_pImpl;

        public AriusProjectProxy(string proj)
        {
            this.m_pImpl = new PrirebexProjectProxyImpl();
            // The path is placed in double quotes inside the command text, e.g. load_project
            // "Sales.APJ", rather than passed in the argument list.
            string cmd = "load_project \"" + proj + "\"";
            object ret = null;
            // A false result stops construction with InvalidOperationException, so
            // AriusProjectManager never stores a project that failed to load.
            if (!this.m_pImpl.SendCommand(cmd, null, ref ret))
            {
                throw new InvalidOperationException();
            }
        }

        private void ReleaseImpl()
        {
            if (this.m_pImpl != null)
            {
                ((IDisposable)this.m_pImpl).Dispose();
            }
            // Nulling the field makes a second ReleaseImpl call skip the Dispose.
            this.m_pImpl = null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsFlushNeeded()
        {
            string cmd = "is_flush_needed ";
            object ret = null;
            this.m_pImpl.SendCommand(cmd, null, ref ret);
            // The unboxing cast needs the command to have stored a bool in ret. The SendCommand
            // result itself is ignored here, as in most methods.
            return (bool)ret;
        }

        public unsafe string RemoveSegment(char* bstrSegment)
        {
            string cmd = "remove_segment";
            ArrayList args = new ArrayList();
            // A null native pointer becomes a null list element rather than being left out, so the
            // argument count stays fixed.
            args.Add((bstrSegment == null) ? null : new string(bstrSegment));
            object ret = null;
            this.m_pImpl.SendCommand(cmd, args, ref ret);
            return (string)ret;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool GetLobRunInclude(char* bstrSegment)
        {
            string cmd = "get_lob_run";
            ArrayList args = new ArrayList();
            args.Add((bstrSegment == null) ? null : new string(bstrSegment));
            object ret = null;
            this.m_pImpl.SendCommand(cmd, args, ref ret);
            return (bool)ret;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool RunService(char* bstrSegment, char* bstrService)
        {
            string cmd = "run_service";
            ArrayList args = new ArrayList();
            args.Add((bstrSegment == null) ? null : new string(bstrSegment));
            args.Add((bstrService == null) ? null : new string(bstrService));
            object ret = null;
            // Only this command reports success directly: the SendCommand result is returned and
            // ret is not read.
            return this.m_pImpl.SendCommand(cmd, args, ref ret);
        }

        public void WriteFile(string doc)
        {
            string cmd = "write_file";
            ArrayList args = new ArrayList();
            args.Add(doc);
            object ret = null;
            this.m_pImpl.SendCommand(cmd, args, ref ret);
        }

        public string GetCorrMatrixDataPart()
        {
            string cmd = "get_corr_matrix_datapart ";
            object ret = null;
            this.m_pImpl.SendCommand(cmd, null, ref ret);
            return (string)ret;
        }

        public unsafe string CopySegment(char* bstrSrcSegment, char* bstrDestSegment)
        {
            string cmd = "copy_segment";
            ArrayList args = new ArrayList();
            args.Add((bstrSrcSegment == null) ? null : new string(bstrSrcSegment));
            args.Add((bstrDestSegment == null) ? null : new string(bstrDestSegment));
            object ret = null;
            this.m_pImpl.SendCommand(cmd, args, ref ret);
            return (string)ret;
        }

        public void RecalcSegments()
        {
            string cmd = "recalc_segments";
            object ret = null;
            this.m_pImpl.SendCommand(cmd, null, ref ret);
        }

        public unsafe object GetTableParts(char* bstrSegment, char* bstrTableType, int tableId)
        {
            string cmd = "get_table_parts";
            ArrayList args = new ArrayList();
            args.Add((bstrSegment == null) ? null : new string(bstrSegment));
            args.Add((bstrTableType == null) ? null : new string(bstrTableType));
            // tableId is boxed into the list as an int after the two strings. The reply is
            // returned uncast, so callers must know its type.
            args.Add(tableId);
            object ret = null;
            this.m_pImpl.SendCommand(cmd, args, ref ret);
            return ret;
        }

        public string GetPeriodType()
        {
            string cmd = "get_period_type";
            object ret = null;
            this.m_pImpl.SendCommand(cmd, null, ref ret);
            return (string)ret;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetHasAllPrior()
        {
            string cmd = "get_has_all_prior";
            object ret = null;
            this.m_pImpl.SendCommand(cmd, null, ref ret);
            return (bool)ret;
        }

        public int GetLenLastCalPeriod()
        {
            string cmd = "get_len_last_cal_period";
            object ret = null;
            this.m_pImpl.SendCommand(cmd, null, ref ret);
            // Unboxing to int needs ret to hold an exact boxed int; a boxed long or short would
            // throw InvalidCastException.
            return (int)ret;
        }

        public string GetValuationDate()
        {
            string cmd = "get_val_date";
            object ret = null;
            this.m_pImpl.SendCommand(cmd, null, ref ret);
            return (string)ret;
        }

        private void CleanUp()
        {
            string cmd = "clean_up";
            object ret = null;
            this.m_pImpl.SendCommand(cmd, null, ref ret);
        }

        /// <summary>
        /// Only the managed path releases the command channel; when disposing is false nothing
        /// happens.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.ReleaseImpl();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
