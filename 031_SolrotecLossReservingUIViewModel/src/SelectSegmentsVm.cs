/*
 * Dialog view model that lets the user tick which segment definitions to use. The constructor
 * copies the given items into an observable collection and exposes its default collection view
 * through a bindable dependency property. A collection-change handler subscribes to each item's
 * PropertyChanged. Any change to an item's IsSelected then calls UpdateSaveStatus. CanSave
 * requires at least one ticked item. The select-all and unselect-all commands set every flag and
 * then reassign the view.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Prirebex.ViewModel;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Infrastructure;
using Prism.Commands;

namespace Solrotec.LossReserving.UI.ViewModel
{
	public class SelectSegmentsVm : DialogViewModel
	{

		private readonly ObservableCollection<SelectableItem<ISegmentDefinition>> _segmentDefinitions;

		public static readonly DependencyProperty SegmentDefinitionsProperty = DependencyProperty.Register(
			"SegmentDefinitions", typeof (ICollectionView), typeof (SelectSegmentsVm), new PropertyMetadata(default(ICollectionView)));

		public SelectSegmentsVm(IEnumerable<SelectableItem<ISegmentDefinition>> segmentDefinitions)
		{
			_segmentDefinitions = new ObservableCollection<SelectableItem<ISegmentDefinition>>();
			// The handler is attached before the loop so that every item added here also gets its
			// PropertyChanged subscription.
			_segmentDefinitions.CollectionChanged += _segmentDefinitions_CollectionChanged;
			foreach (var item in segmentDefinitions)
			{
				_segmentDefinitions.Add(item);
			}
			SegmentDefinitions = CollectionViewSource.GetDefaultView(_segmentDefinitions);
			SelectAllCommand = new DelegateCommand(SelectAll);
			UnselectAllCommand = new DelegateCommand(UnselectAll);
		}

		public ICollectionView SegmentDefinitions
		{
			get { return (ICollectionView) GetValue(SegmentDefinitionsProperty); }
			set { SetValue(SegmentDefinitionsProperty, value); }
		}

		public List<SelectableItem<ISegmentDefinition>> SegmentDefs
		{
			// Returns a new list on each call, so adding to or removing from it does not change
			// the dialog's collection.
			get { return _segmentDefinitions.ToList(); }
		}

		public ICommand SelectAllCommand { get; private set; }
		public ICommand UnselectAllCommand { get; private set; }

		protected override bool CanSave(Window arg)
		{
			// False when the collection is empty or nothing is ticked.
			return SegmentDefinitions.SourceCollection.OfType<ISelectable>().Any(sd => sd.IsSelected);
		}

		private void _segmentDefinitions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			// NewItems and OldItems can be null, for example on a Reset, so the null-conditional
			// check skips them.
			if (args.NewItems?.Count > 0)
			{
				foreach (SelectableItem<ISegmentDefinition> item in args.NewItems)
				{
					item.PropertyChanged += SegmentDefinitionOnPropertyChanged;
				}
			}

			if (args.OldItems?.Count > 0)
			{
				foreach (SelectableItem<ISegmentDefinition> item in args.OldItems)
				{
					item.PropertyChanged -= SegmentDefinitionOnPropertyChanged;
				}
			}
		}

		private void SegmentDefinitionOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
		{
			// Only selection changes affect whether saving is allowed, so other property changes
			// are ignored.
			if (args.PropertyName == nameof(ISelectable.IsSelected))
			{
				UpdateSaveStatus();
			}
		}
		private void SelectAll()
		{
			foreach (SelectableItem<ISegmentDefinition> item in _segmentDefinitions)
			{
				item.IsSelected = true;
			}
			// GetDefaultView returns the same view instance, and setting an equal value would
			// raise no change. Clearing it first forces bound controls to rebind and show the new
			// ticks.
			SegmentDefinitions = null;
			SegmentDefinitions = CollectionViewSource.GetDefaultView(_segmentDefinitions);
		}
		private void UnselectAll()
		{
			foreach (SelectableItem<ISegmentDefinition> item in _segmentDefinitions)
			{
				item.IsSelected = false;
			}
			SegmentDefinitions = null;
			SegmentDefinitions = CollectionViewSource.GetDefaultView(_segmentDefinitions);
		}
	}
}
