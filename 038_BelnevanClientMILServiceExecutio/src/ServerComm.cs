/*
 * Runs a named service as a remote job over a MercuryComm connection owned by each instance,
 * reporting progress through the job's ServiceEventData. The data constructor resets the job to
 * READY and wires a BackgroundWorker, and ExecuteService starts that worker only from READY. The
 * worker logs in, submits the input XML unless a token already exists, and polls completion and
 * status every 333 ms. It then stores the results and sets COMPLETE, CANCELED or FAILED.
 * CancelService raises a flag the worker checks between steps and separately logs in to cancel the
 * server job by its token, while UserCanAuthenticate is an independent login probe.
 */
using System;
using Belnevan.Client.MIL;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using System.ComponentModel;
using System.Threading;
using System.Collections.Concurrent;
using MERCURYLib;

namespace Belnevan.Client.MIL.ServiceExecutionLayer
{
	public class ServerComm : CommunicationsBase
	{
        /// <summary>
        /// When non-empty, replaces the Server argument in UserCanAuthenticate and the job's Site
        /// in the worker, for all instances since it is static.
        /// </summary>
        public static string OVERRIDE_SITE = string.Empty;

		public bool ThreadActive { get; set; }
		/// <summary>
		/// Requires the instance's remote connection and job data; the job is reset to READY so
		/// ExecuteService will accept it.
		/// </summary>
		public ServerComm(ServiceEventData SED) : this()
		{
			this.ThreadActive = false;
            // The chained parameterless constructor has already created RemoteServices before this
            // check runs.
            if (null == RemoteServices || null == SED)
            {
                throw new System.Exception("Server comm has entered and invalid state");
            }
			this.ServiceData = SED;
			this.ServiceData.UpdateStatus(null, ModelStatusType.READY);
			BackgroundProcessor = new BackgroundWorker();
			BackgroundProcessor.DoWork += new DoWorkEventHandler(this.BackgroundProcessor_DoWork);
		}

		public ServerComm()
		{
            RemoteServices = new MercuryComm();
		}

		/// <summary>
		/// One connection per instance, so a running job keeps its own logged-in connection.
		/// </summary>
		private MercuryComm RemoteServices = null;
		public enum ServerLoginState
		{
			NO_COMMUNICATION,
			FAILED_LOGIN,
			SUCCESSFUL_LOGIN,
			ERROR
		}

		/// <summary>
		/// Order matters: server and site are set before Version() probes the connection, and only
		/// a reachable connection is asked to log in; any exception is reported and mapped to
		/// ERROR.
		/// </summary>
		public ServerLoginState UserCanAuthenticate(string AccountName, string Password, string Server, string Site)
		{
			try
            {
                if (!string.IsNullOrEmpty(OVERRIDE_SITE))
                {
                    Server = OVERRIDE_SITE;
                }

				if (null == RemoteServices)
                    return ServerLoginState.NO_COMMUNICATION;

				if (false == string.IsNullOrEmpty(Server))
					RemoteServices.SetDefaultServer(Server);

				// A site containing "default" in any letter case, such as "[default]", is not
				// sent, leaving the connection's own default site in place.
				if (false == string.IsNullOrEmpty(Site) && -1 == Site.ToLower().IndexOf("default"))
					RemoteServices.SetDefaultSite(Site);

				if (string.IsNullOrEmpty(RemoteServices.Version()))
					return ServerLoginState.NO_COMMUNICATION;

				int Status = 0;
				// Only a non-empty token counts as success here; Status is not inspected.
				string Token = RemoteServices.Login(AccountName, Password, out Status);
				if (false==string.IsNullOrEmpty(Token))
					return ServerLoginState.SUCCESSFUL_LOGIN;

				return ServerLoginState.FAILED_LOGIN;
			} catch (Exception UndefinedException)
			{
				ErrorHandler.Report ("UserCanAuthenticate failed. ", UndefinedException);
			}
			return ServerLoginState.ERROR;
		}

		public delegate void StatusHandlerEvent(Object m, ServiceEventData e);
		public event StatusHandlerEvent StatusHandler;

		/// <summary>
		/// Returns at once; the job runs on the worker thread, with this instance passed as its
		/// argument.
		/// </summary>
		public override bool ExecuteService()
		{
			if (ModelStatusType.READY == this.ServiceData.Status)
			{
				BackgroundProcessor.RunWorkerAsync(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Set by CancelService and read by the worker between steps, so cancellation takes effect
		/// at the next check rather than interrupting a call already in progress.
		/// </summary>
		private bool UserCanceled;
		public override bool CancelService()
		{
			this.UserCanceled = true;
			// Waits one polling interval of the worker loop before contacting the server.
			Thread.Sleep(333);
			int Status = 0;
			string Token = RemoteServices.Login(ServiceData.AccountName, ServiceData.Password, out Status);
			// Only an empty token string is treated as a failed login.
			if ("" == Token)
            {
                UpdateStatus(this, ModelStatusType.FAILED, "Failed to login to cancel job on server");
				return false;
			}

			// Cancels by the token stored when the worker submitted the job; a zero Status
			// converts to false and is reported as failure.
			RemoteServices.CancelExecution(ServiceData.Token, out Status);
			if (Convert.ToBoolean(Status) != true)
            { 
                UpdateStatus(this, ModelStatusType.FAILED, "Could not cancel job on server");
                return false;
			}
			return true;
		}
		private void UpdateStatus(ServerComm Interface,  ModelStatusType Status, string Msg)
		{
			Interface.ServiceData.UpdateStatus(Msg, Status);
		}

		public string ParseStatus(string Msg)
		{
			try {
				string Field = "statusmessage";
				// Example: for "<statusmessage>Step 2</statusmessage>" the opening tag is 15
				// characters, so pos1 = 15, pos2 = 21 and the result is "Step 2"; any exception
				// from Substring yields an empty string.
				int pos1 = Msg.IndexOf("<" + Field + ">") + ("<" + Field + ">").Length;
				int pos2 = Msg.IndexOf("</" + Field + ">");
				return Msg.Substring(pos1, pos2 - pos1);
			} catch (Exception)
			{ }
			return "";
		}

		private BackgroundWorker BackgroundProcessor;
		/// <summary>
		/// Runs on the BackgroundWorker thread; any exception ends the job as FAILED with the
		/// exception text.
		/// </summary>
		private void BackgroundProcessor_DoWork(Object sender, DoWorkEventArgs e)
		{
			ServerComm self = (ServerComm)e.Argument;
			try
			{
                if (!string.IsNullOrEmpty(OVERRIDE_SITE))
                {
                    self.ServiceData.Site = OVERRIDE_SITE;
                }

				self.ThreadActive = true;

                // Server, site and descriptor are applied to the connection before logging in, and
                // the site is skipped when it equals "[default]" in any case.
                if (!string.IsNullOrEmpty(self.ServiceData.Server))
                {
                    RemoteServices.SetDefaultServer(self.ServiceData.Server);
                }

				if( !string.IsNullOrEmpty(self.ServiceData.Site) && string.Compare( self.ServiceData.Site, "[default]", true ) != 0 )
	                RemoteServices.SetDefaultSite(self.ServiceData.Site);

                if (false == string.IsNullOrEmpty(self.ServiceData.Descriptor))
                {
                    RemoteServices.SetJobDescriptor(self.ServiceData.Descriptor);
                } 
                else
                {
                    RemoteServices.SetJobDescriptor("Belnevan_Test");
                }

				int Status;
				string Token = RemoteServices.Login(self.ServiceData.AccountName, self.ServiceData.Password, out Status);
				// A Status of 1 is the only value treated as success, both for login and for
				// submission.
				if (1!=Status)
				{
					UpdateStatus(self, ModelStatusType.FAILED, "Failed to log into server " + self.ServiceData.Server + ":" + self.ServiceData.Site + ":" + self.ServiceData.AccountName);
					return;
				}

				self.ServiceData.Status = ModelStatusType.READY;

				Status = 0;
				// An existing token means the job was already submitted, so submission is skipped
				// and the worker goes straight to polling it.
				if (string.IsNullOrEmpty(self.ServiceData.Token))
				{
					if (UserCanceled)
					{
						UpdateStatus(self, ModelStatusType.CANCELED, "User canceled");
						return;
					}

                    var service = self.ServiceData.ServiceName;
                    // "MackSimulation", compared without regard to case, is submitted under the
                    // service name "RvmBootstrap".
                    if ( string.Compare(ServiceData.ServiceName, "MackSimulation", true) == 0)
                    {
                        service = "RvmBootstrap";
                    }

					self.ServiceData.Token = RemoteServices.AsyncExecute(service, self.ServiceData.InputXML.Source, out Status);
					if (1!=Status)
					{
						UpdateStatus(self, ModelStatusType.FAILED, "Failed to execute job on server " + self.ServiceData.Server + ":" + self.ServiceData.Site + ":" + self.ServiceData.AccountName + ":" + self.ServiceData.ServiceName);
						return;
					}
					UpdateStatus(self, ModelStatusType.RUNNING, null);
				}

				// Existing OutputXML skips polling and retrieval, leaving only the final status
				// update.
				if (string.IsNullOrEmpty(self.ServiceData.OutputXML))
				{
					// Each pass checks for cancellation, sleeps 333 ms, then fetches the status
					// text and reports it as PROCESSING when a statusmessage is found.
					while (Convert.ToBoolean(RemoteServices.ProcessHasCompleted(self.ServiceData.Token, out Status)) != true)
					{
						if (UserCanceled)
						{
							UpdateStatus(self, ModelStatusType.CANCELED, "User canceled");
							return;
						}
						Thread.Sleep(333);
						string S = RemoteServices.RetrieveStatus(self.ServiceData.Token, out Status);
						if (!string.IsNullOrEmpty(S))
						{
							string Text = self.ParseStatus(S);
							if (false == string.IsNullOrEmpty(Text))
							{
								UpdateStatus(self, ModelStatusType.PROCESSING, Text);
							}
						}
					}

					if (UserCanceled)
					{
						UpdateStatus(self, ModelStatusType.CANCELED, "User canceled");
						return;
					}

					self.ServiceData.OutputXML = RemoteServices.RetrieveResults(self.ServiceData.Token, out Status);
					// A null or empty result is reported as FAILED with the connection details and
					// token.
					if (string.IsNullOrEmpty(self.ServiceData.OutputXML))
					{
						UpdateStatus(self, ModelStatusType.FAILED, "Failed to retrieve results for " + self.ServiceData.Server + ":" + self.ServiceData.Site + ":" + self.ServiceData.AccountName + ":" + self.ServiceData.ServiceName + ":" + self.ServiceData.Token);
						return;
					}
				}

				// Checked again so that a cancel arriving after the results were stored still ends
				// the job as CANCELED.
				if (UserCanceled)
				{
					UpdateStatus(self, ModelStatusType.CANCELED, "User canceled");
				} else
				{
					UpdateStatus(self, ModelStatusType.COMPLETE, "success");
				}
			} catch (Exception ex)
			{
				UpdateStatus(self, ModelStatusType.FAILED, ex.ToString());
			}
		}
	}
}
