/*
 * Answers license queries for the UI by mapping named license contexts onto static checks and
 * values of NovusCertificateVM. Environment variables can also grant some contexts. The Enterprise
 * and DataServer paths depend on a data server URL, which GetDataServerUrl resolves from
 * environment variables, the certificate and the static DataServerOverride. The class is exported
 * as one shared MEF part.
 */
using LicenseManager;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Belnevan.Client.Common.Interfaces;
using Prism.Mvvm;
using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI
{

	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export(typeof(ILicenseService))]
	public class LicenseService : BindableBase, ILicenseService
	{
		private const string DataServer = "DataServer";
		private const string Enterprise = "Enterprise";
		public static string DataServerOverride = null;   // for testing

		public LicenseService()
		{
		}

		public bool IsDeterministicEnabled { get; private set; }

		public bool IsStochasticEnabled { get; private set; }

		public bool IsLicensed(string licenseContext) => IsLicensedInternal(licenseContext);

		public string GetValue(string licenseContext) => GetValueInternal(licenseContext);

		private bool IsLicensedInternal(string licenseContext)
		{
			if (Enterprise.Equals(licenseContext))
			{
				// Enterprise needs a resolved data server URL plus either a certificate license or
				// ZENTABEX being set; an empty ZENTABEX counts here, unlike in GetLocal.
				return GetDataServerUrl() != null && (NovusCertificateVM.IsLicensed(licenseContext) || Environment.GetEnvironmentVariable("ZENTABEX") != null);
			}

			if (DataServer.Equals(licenseContext))
			{
				// Any value of ARIUS_TOD_SERVER, even empty, grants DataServer without consulting
				// the certificate.
				return Environment.GetEnvironmentVariable("ARIUS_TOD_SERVER") != null || NovusCertificateVM.IsLicensed(licenseContext);
			}

			if (string.Equals("Deterministic", licenseContext, StringComparison.InvariantCultureIgnoreCase))
				return NovusCertificateVM.Deterministic;

			// Either name, compared case-insensitively, is licensed when any one of the three
			// methods is enabled.
			if (string.Equals("Stochastic", licenseContext, StringComparison.InvariantCultureIgnoreCase) || string.Equals("ODP Bootstrap Aggregation", licenseContext, StringComparison.InvariantCultureIgnoreCase))
				return
					NovusCertificateVM.HayneMLE ||
					NovusCertificateVM.Mack ||
					NovusCertificateVM.OdpBootstrap;

			return NovusCertificateVM.IsLicensed(licenseContext);
		}

		private string GetValueInternal(string licenseContext)
		{
			if (DataServer.Equals(licenseContext))
				return GetDataServerUrl();

			return NovusCertificateVM.GetValue(licenseContext);
		}

		private string GetDataServerUrl()
		{
			// For testing...
			var paramServer = Empty2Null(DataServerOverride); // override
			// Tries non-blank ARIUS_TOD_SERVER, then the certificate's DataServer value, then
			// non-blank ZENTABEX; null if none is set.
			var actualServer = GetLocal("ARIUS_TOD_SERVER") ?? NovusCertificateVM.GetValue(DataServer) ?? GetLocal("ZENTABEX"); // prod

			if (paramServer == null)
				return actualServer;

			// When the real server begins with the override, the fuller real value is kept, e.g.
			// override "srv" and actual "srv/tod" returns "srv/tod".
			if (actualServer?.StartsWith(paramServer, StringComparison.OrdinalIgnoreCase) == true)
				return actualServer;

			return paramServer;
		}

		private static string Empty2Null(string s) => !string.IsNullOrWhiteSpace(s) ? s : null;

		private string GetLocal(string envVarName) => Empty2Null(Environment.GetEnvironmentVariable(envVarName));

		public bool HasAnalysisServiceLicense() => IsLicensed(Enterprise);

		/// <summary>
		/// Only a non-blank DataServer value counts, so this follows GetDataServerUrl rather than
		/// the DataServer rule in IsLicensedInternal.
		/// </summary>
		public bool HasTodLicense() => !string.IsNullOrWhiteSpace(GetValue(DataServer));

		public void UpdateCertificate(IAriusCertificate certificate) => NovusCertificateVM.Update(certificate);

		/// <summary>
		/// An empty property name tells bindings that every property may have changed.
		/// </summary>
		public void Refresh() => OnPropertyChanged(string.Empty);
	}
}
