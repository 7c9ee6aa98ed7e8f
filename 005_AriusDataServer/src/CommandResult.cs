using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading.Tasks;

namespace AriusDataServer
{
    /// <summary>
    /// One client command and the proxy call it makes. A command is its name, then one token per
    /// argument: a quoted string given in the command itself, "o" for an object that follows on
    /// the stream, or "n" for a null; e.g. load_project "C:\a.apj" or copy_segment o n.
    /// The reply is the status ("success", or why the command failed) and the result.
    /// </summary>
    internal class CommandResult
    {
        private const string Success = "success";

        private readonly string _name;
        private readonly object[] _args;
        private readonly AriusSystemProxy _proxy;

        private CommandResult(string name, object[] args, AriusSystemProxy proxy)
        {
            this._name = name;
            this._args = args;
            this._proxy = proxy;
        }

        /// <summary>
        /// How long the server waits, after the command, for the work it queued to finish.
        /// </summary>
        public int Timeout { get; } = 60000;

        /// <summary>
        /// Reads the command's object arguments from the stream. Returns null for "end", which
        /// ends the session.
        /// </summary>
        public static CommandResult Retrieve(string request, StreamString ioStream, NamedPipeServerStream stream, AriusSystemProxy proxy)
        {
            var tokens = Tokenize(request);
            var name = tokens[0];
            if (name == "end")
                return null;

            var reader = new DataReader(stream);
            var args = tokens.Skip(1).Select(token => token == "o" ? reader.Read() : token == "n" ? null : (object)token.Trim('"')).ToArray();
            return new CommandResult(name, args, proxy);
        }

        private static List<string> Tokenize(string request)
        {
            var tokens = new List<string>();
            int i = 0;
            while (i < request.Length)
            {
                if (request[i] == ' ')
                {
                    i++;
                    continue;
                }
                // A quoted token runs to the closing quote and may hold spaces.
                int end = request[i] == '"' ? request.IndexOf('"', i + 1) + 1 : request.IndexOf(' ', i);
                if (end <= 0)
                    end = request.Length;
                tokens.Add(request.Substring(i, end - i));
                i = end;
            }
            return tokens;
        }

        /// <summary>
        /// Runs the command. A command that fails gives its error as the message and no result.
        /// </summary>
        public object GetObject(out string message)
        {
            message = Success;
            try
            {
                switch (this._name)
                {
                    case "load_project":
                        // The file's time at loading is what is_flush_needed compares with.
                        var filename = this.Text(0);
                        var loadedTime = File.GetLastWriteTime(filename);
                        if (!this._proxy.LoadProject(filename))
                        {
                            message = "The project '" + filename + "' could not be loaded.";
                            return null;
                        }
                        this._proxy.Filename = filename;
                        this._proxy.LastWriteTime = loadedTime;
                        return null;
                    case "run_service":
                        var segment = this.Text(0);
                        var service = this.Text(1);
                        if (!Task.Run(async () => await this._proxy.RunService(segment, service)).GetAwaiter().GetResult())
                            message = "The service '" + service + "' did not complete on segment '" + segment + "'.";
                        return null;
                    case "write_file":
                        this._proxy.WriteFile(this.Text(0));
                        return null;
                    case "is_flush_needed":
                        return this._proxy.IsFlushNeeded();
                    case "get_table_parts":
                        return this._proxy.GetTableParts(this.Text(0), this.Text(1), Convert.ToInt32(this._args[2]));
                    case "get_data":
                        return this._proxy.GetData(this.Text(0), this.Text(1), Convert.ToInt32(this._args[2]), this._args[3]);
                    case "set_data":
                        return this._proxy.SetData(this.Text(0), this.Text(1), Convert.ToInt32(this._args[2]), this._args[3], this._args[4]);
                    case "get_column_labels":
                        return this._proxy.GetColumnLabels(this.Text(0), this.Text(1), Convert.ToInt32(this._args[2]), this._args[3]);
                    case "remove_segment":
                        return this._proxy.RemoveSegment(this.Text(0));
                    case "copy_segment":
                        return this._proxy.CopySegment(this.Text(0), this.Text(1));
                    case "get_lob_run":
                        return this._proxy.GetLobRunInclude(this.Text(0));
                    case "recalc_segments":
                        this._proxy.RecalcSegments();
                        return null;
                    case "get_corr_matrix_datapart":
                        return this._proxy.GetCorrMatrixDataPart();
                    case "get_period_type":
                        return this._proxy.GetPeriodType();
                    case "get_has_all_prior":
                        return this._proxy.GetHasAllPrior();
                    case "get_len_last_cal_period":
                        return this._proxy.GetLenLastCalPeriod();
                    case "get_val_date":
                        return this._proxy.GetValuationDate();
                    default:
                        message = "Unknown command '" + this._name + "'.";
                        return null;
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return null;
            }
        }

        private string Text(int index)
        {
            return (string)this._args[index];
        }

        public override string ToString()
        {
            return this._name + "(" + string.Join(", ", this._args.Select(a => a is string ? "\"" + a + "\"" : a ?? "null")) + ")";
        }
    }
}
