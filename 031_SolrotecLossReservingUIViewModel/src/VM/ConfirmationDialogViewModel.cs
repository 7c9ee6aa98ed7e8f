/*
 * A confirmation dialog whose Save state follows the validation of the object bound to Parameters.
 * When Parameters changes, the old PropertyChanged subscription is disposed. If the new value
 * reports both errors and changes, a new subscription calls UpdateSaveStatus on every change, and
 * CanSave allows saving only while that object's Error is blank.
 */
using System;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using Prirebex.Model;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Infrastructure;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
	public class ConfirmationDialogViewModel : DialogViewModel
	{
		public static readonly DependencyProperty ParametersProperty = DependencyProperty.Register
		(
				nameof(Parameters),
				typeof(object),
				typeof(ConfirmationDialogViewModel),
				new PropertyMetadata(null, OnParametersChanged)
		);

		private IDisposable _subscription;

		//===========================================================================================
		//
		// Local Functions

		private static void OnParametersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as ConfirmationDialogViewModel)?.OnParametersChanged(e);
		}

		private void OnParametersChanged(DependencyPropertyChangedEventArgs e)
		{
			// Disposed first so that a replaced parameter object stops triggering updates.
			DisposeHelper.DisposeAndClear(ref this._subscription);

			// An object that implements only one of the two interfaces gets no subscription, so
			// its changes do not refresh the save status.
			if (e.NewValue is IDataErrorInfo)
			{
				if (e.NewValue is INotifyPropertyChanged source)
				{
					this._subscription = Observable.FromEventPattern<PropertyChangedEventArgs>(source, nameof(source.PropertyChanged))
						.Subscribe(args => UpdateSaveStatus());
				}
			}
		}

		//===========================================================================================
		//
		// Class properties

		public Object Parameters
		{
			get => GetValue(ParametersProperty);
			set => SetValue(ParametersProperty, value);
		}

		//===========================================================================================
		//
		// Overrides

		protected override bool CanSave(Window arg)
		{
			// Parameters that do not validate, including null, fall back to the base rule.
			return this.Parameters is IDataErrorInfo subject ? string.IsNullOrWhiteSpace(subject.Error) : base.CanSave(arg);
		}
	}
}
