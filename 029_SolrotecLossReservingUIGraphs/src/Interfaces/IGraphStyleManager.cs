/*
 * Style management contract for one chart instance. It lists style adapters and tracks the current
 * chart style and the selection cursor style. Apply, copy and delete each come as a command and a
 * method with a matching Can check, while BackupStyles and RestoreStyles, and UpdateStyles and
 * UpdateStylesBack, come as pairs.
 */
using System.Collections.Generic;
using System.Windows.Input;

using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Configs.Styles;

namespace Solrotec.LossReserving.UI.Graphs.Interfaces
{
	public interface IGraphStyleManager
	{
		ICommand ApplySelectedCommand { get; }
		ICommand CopySelectedCommand { get; }
		ICommand DeleteSelectedCommand { get; }

		IStyleConfigModelAdapter Default { get; }

		IStyleConfigModelAdapter CurrentChartStyle { get; set; }

		IStyleConfigModelAdapter SelectionCursorStyle { get; set; }

		IList<IStyleConfigModelAdapter> Styles { get; }

		IChartBaseVM ChartInstance { get; }

		IStylesRepository StylesRepository { get; set; }

		void UpdateStyles();
		void UpdateStylesBack();

		void BackupStyles();
		void RestoreStyles();

		bool CanApplySelected();
		void ApplySelected();

		bool CanCopySelected();
		void CopySelected();

		bool CanDeleteSelected();
		void DeleteSelected();
	}
}
