/*
 * Graph toolbar contract in which three commands open the source, the settings and the style
 * manager. Each one has its own Prism interaction request and a matching method.
 */
using System;
using System.Windows.Input;
using Prism.Interactivity.InteractionRequest;

namespace Solrotec.LossReserving.UI.Graphs.Interfaces
{
	public interface IGraphToolbar : IDisposable
	{
		ICommand OpenSourceCommand { get; }
		ICommand OpenSettingsCommand { get; }
		ICommand OpenStyleManagerCommand { get; }

		IInteractionRequest OpenSourceRequest { get; }
		IInteractionRequest OpenSettingsRequest { get; }
		IInteractionRequest OpenStyleManagerRequest { get; }

		IGraphControlVM Graph { get; }

		bool ShowSlidingSettings { get; set; }

		void OpenSource();
		void OpenStyleManager();
		void OpenSettings();
	}
}
