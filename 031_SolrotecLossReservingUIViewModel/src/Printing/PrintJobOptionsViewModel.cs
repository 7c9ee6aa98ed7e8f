/*
 * Exposes the project's shared print options for data binding: each property setter writes into
 * that options object and then raises change notifications. The quality and array-format flags
 * behave as radio groups, so each setter ignores false and notifies every sibling flag. Choosing a
 * preset quality copies that preset's DPI into ImageDpi. Choosing Custom copies the separately
 * held custom DPI into ImageDpi instead.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Data;

using Prirebex.ViewModel;

using Solrotec.LossReserving.UI.ViewModel.Model.Printing;

using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.ViewModel.Printing;

/// <summary>
/// Provides printing options setting.
/// </summary>
[Export(typeof(PrintJobOptionsViewModel))]
[PartCreationPolicy(CreationPolicy.NonShared)]
public class PrintJobOptionsViewModel : BindableBase
{
	/// <summary>
	/// Wraps the project's ordered segments so each one carries its own selection flag for the
	/// segment list.
	/// </summary>
	private readonly SelectableItemsCollection<Segment> _segments;

	private readonly PrintJobOptions _printJobOptions;

	/// <summary>
	/// Kept apart from ImageDpi so a custom value survives switching to a preset and back; it
	/// starts at 150 for each new instance.
	/// </summary>
	private int _customImageDpi = 150;

	[ImportingConstructor]
	public PrintJobOptionsViewModel(ProjectController controller)
	{
		ProjectController = controller;
		_printJobOptions = controller.ProjectVM.PrintJobOptions;

		// This always resets the format to Text each time the view model is created.
		IsTextArrayData = true;

		// Segments the project already marks as printed start out selected.
		_segments = new SelectableItemsCollection<Segment>(ProjectController.ProjectVM.OrderedSegments);

		foreach (var selectableItem in _segments
			.Where(selectableItem => ProjectController.ProjectVM.IsSelectedPrintedSegment(selectableItem.Item)))
		{
			selectableItem.IsSelected = true;
		}
	}

	public ProjectController ProjectController { get; private set; }

	public ICollectionView Segments => CollectionViewSource.GetDefaultView(_segments);

	/// <summary>
	/// Builds a new list on every read, in the order of the ordered segments.
	/// </summary>
	public List<Segment> SelectedSegments =>
		_segments.Where(selectableItem => selectableItem.IsSelected).Select(selectableItem => selectableItem.Item).ToList();

	public PrintJobOptions PrintJobOptions => _printJobOptions;

	public string Folder
	{
		get => PrintJobOptions.Folder;
		set
		{
			PrintJobOptions.Folder = value;
			OnPropertyChanged(() => Folder);
		}
	}

	public bool AutomaticallyOpenFile
	{
		get => PrintJobOptions.AutomaticallyOpenFile;
		set
		{
			PrintJobOptions.AutomaticallyOpenFile = value;
			OnPropertyChanged(() => AutomaticallyOpenFile);
		}
	}

	public bool AskBeforeDeletingFile
	{
		get => PrintJobOptions.AskBeforeDeletingFile;
		set
		{
			PrintJobOptions.AskBeforeDeletingFile = value;
			OnPropertyChanged(() => AskBeforeDeletingFile);
		}
	}

	public ImageQuality ImageQuality
	{
		get => PrintJobOptions.ImageQuality;
		set
		{
			PrintJobOptions.ImageQuality = value;
			OnPropertyChanged(() => ImageQuality);
			OnPropertyChanged(() => IsLowQuality);
			OnPropertyChanged(() => IsMediumQuality);
			OnPropertyChanged(() => IsHighQuality);
			OnPropertyChanged(() => IsCustomQuality);
			// A preset quality replaces the DPI with the helper's value for it; Custom keeps the
			// current DPI until IsCustomQuality or CustomImageDpi sets one.
			if (PrintJobOptions.ImageQuality != ImageQuality.Custom)
			{
				ImageDpi = ImageQualityHelper.GetImageDpi(value);
			}
		}
	}

	public bool IsTextArrayData
	{
		get => PrintJobOptions.ArrayDataFormat == ArrayDataFormat.Text;
		set
		{
			// Only true selects a format: the radio button that a group clears sends false.
			if (!value)
			{
				return;
			}
			PrintJobOptions.ArrayDataFormat = ArrayDataFormat.Text;
			OnPropertyChanged(() => IsTextArrayData);
			OnPropertyChanged(() => IsImageArrayData);
		}
	}

	public bool IsImageArrayData
	{
		get => PrintJobOptions.ArrayDataFormat == ArrayDataFormat.Image;
		set
		{
			if (!value)
			{
				return;
			}
			PrintJobOptions.ArrayDataFormat = ArrayDataFormat.Image;
			// Both flags are notified because they read the same format value, so the cleared
			// radio button refreshes too.
			OnPropertyChanged(() => IsTextArrayData);
			OnPropertyChanged(() => IsImageArrayData);
		}
	}

	public bool IsLowQuality
	{
		get => PrintJobOptions.IsLowQuality || PrintJobOptions.IsMediumQuality;
		set { if (value) ImageQuality = ImageQuality.Low; }
	}

	public bool IsMediumQuality
	{
		get => PrintJobOptions.IsMediumQuality;
		set { if (value) ImageQuality = ImageQuality.Medium; }
	}

	public bool IsHighQuality
	{
		get => ImageQuality == ImageQuality.High;
		set { if (value) ImageQuality = ImageQuality.High; }
	}

	public bool IsCustomQuality
	{
		get => ImageQuality == ImageQuality.Custom;
		set
		{
			if (!value)
			{
				return;
			}
			// Setting the quality first makes the ImageQuality setter skip the preset lookup, and
			// the next line then applies the stored custom DPI.
			ImageQuality = ImageQuality.Custom;
			ImageDpi = CustomImageDpi;
		}
	}

	public int ImageDpi
	{
		get => PrintJobOptions.ImageDpi;
		set
		{
			PrintJobOptions.ImageDpi = value;
			OnPropertyChanged(() => ImageDpi);
		}
	}

	public int CustomImageDpi
	{
		get => _customImageDpi;
		set
		{
			// An unchanged value raises no notifications and leaves ImageDpi alone.
			if (_customImageDpi == value)
			{
				return;
			}

			_customImageDpi = value;
			OnPropertyChanged(() => CustomImageDpi);
			// The new custom value also becomes the DPI used for printing.
			ImageDpi = CustomImageDpi;
		}
	}

}
