/*
 * Runs a private data server process per proxy and talks to it over a named pipe. The constructor
 * starts the server, connects, and reads its greeting before any command can be sent. SendCommand
 * writes a command line that ends with one marker per parameter, then the non-null parameters,
 * then reads a status string, a second string and an optional object. Dispose tells the server to
 * end, closes the pipe and releases the process handle.
 */
using System;
using System.Text;
using System.Resources;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.IO.Pipes;

namespace Calvovia
{
    /// <summary>
    /// ProjectProxyImpl 的摘要说明。
    /// </summary>
    internal class PrirebexProjectProxyImpl : IDisposable
    {
        /// <summary>
        /// Shared by all instances and incremented atomically, so each proxy in one process gets a
        /// distinct identity and pipe name.
        /// </summary>
        private static int m_instanceCount = 0;
        private Process m_process;
        private NamedPipeClientStream m_pipe;
        private StreamHelper m_helper;
        private UInt32 m_pid = 0;
        
        /// <summary>
        /// Starts a data server of its own (AriusDataServer.exe beside this assembly) with an
        /// identity made of this process's id and the proxy's number, e.g. "4242_1", and connects
        /// to its pipe AriusDataServerPipeLine_&lt;identity&gt;. The server greets first with
        /// "Arius Data Server Ready!", which is not a reply and is read here.
        /// </summary>
        public PrirebexProjectProxyImpl()
        {
            m_pid = (UInt32)Process.GetCurrentProcess().Id;
            string identity = string.Format("{0}_{1}", m_pid, System.Threading.Interlocked.Increment(ref m_instanceCount));
            ProcessStartInfo info = new ProcessStartInfo(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(new Uri(typeof(PrirebexProjectProxyImpl).Assembly.CodeBase).LocalPath), "AriusDataServer.exe"), identity);
            info.UseShellExecute = false;
            m_process = Process.Start(info);
            m_pipe = new NamedPipeClientStream(".", "AriusDataServerPipeLine_" + identity, PipeDirection.InOut);
            try
            {
                // Waits up to 60000 ms (60 seconds) for the server to create its pipe; a timeout
                // or other failure goes to the catch.
                m_pipe.Connect(60000);
            }
            catch
            {
                // A server that never opened its pipe is stopped rather than left waiting.
                if (!m_process.HasExited)
                    m_process.Kill();
                // m_helper is still null here, so no "end" is written; only the pipe and the
                // process handle are released before rethrowing.
                CloseConnection();
                throw;
            }
            m_helper = new StreamHelper(m_pipe);
            m_helper.ReadString();
        }


        private void CloseConnection()
        {
            if (m_helper != null)
            {
                // The pipe must still be open for this write, so "end" is sent before the pipe is
                // closed.
                m_helper.WriteString("end");
            }
            m_helper = null;
            if (m_pipe != null)
            {
                m_pipe.Close();
            }
            m_pipe = null;
            if (m_process != null)
            {
                // This releases only the handle; it does not stop the server process.
                m_process.Dispose();
            }
            m_process = null;
        }

        [return: MarshalAs(UnmanagedType.U1)]
		public bool SendCommand(string command, ArrayList @params, ref object data)
        {
            bool ret = false;
            if (@params != null)
            {
                StringBuilder builder = new StringBuilder();
                builder.Append(command);
                foreach (object param in @params)
                {
                    // Example: command "load" with params [x, null, y] becomes "load o n o", so
                    // the server knows which positions carry an object.
                    builder.Append(param != null ? " o" : " n");
                }
                command = builder.ToString();
            }
            
            m_helper.WriteString(command);
            if (@params != null)
            {
                foreach (object param in @params)
                {
                    if (param != null)
                        m_helper.WriteObject(param);
                }
            }
            // Any status other than "success" counts as failure.
            ret = m_helper.ReadString() == "success" ? true : false;
            // The second string is always read; data keeps its old value unless this string is
            // "object".
            if (m_helper.ReadString() == "object")
                data = m_helper.ReadObject();
            return ret;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool SendCommand(string command, ref object data)
        {
            // With null params, no markers are appended and no parameters are written.
            return SendCommand(command, null, ref data);
        }
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.CloseConnection();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
