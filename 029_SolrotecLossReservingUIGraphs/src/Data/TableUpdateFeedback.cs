/*
 * TableUpdateFeedback pairs a table update with a WorkDone subject that handlers push to when they
 * have handled it. TableUpdateFeedbackSubject delivers each feedback to its observers in
 * subscription order. It stops at the first observer that reports through WorkDone during its own
 * call.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Subjects;
using Prirebex.Model.ReservePro;

namespace Solrotec.LossReserving.UI.Graphs.Data
{
	public class TableUpdateFeedback
	{
		public TableUpdateFeedback(TableUpdate update)
		{
			Update = update;
			WorkDone = new Subject<bool>();
		}

		public TableUpdate Update { get; private set; }
		public ISubject<bool> WorkDone { get; }
	}

	public class TableUpdateFeedbackSubject : ISubject<TableUpdateFeedback>
	{
		private readonly List<IObserver<TableUpdateFeedback>> _list = new List<IObserver<TableUpdateFeedback>>();

		public void OnNext(TableUpdateFeedback value)
		{
			foreach (var obs in _list)
			{
				bool workDone = false;
				// Scoping the subscription to this observer's call means only a report made during
				// that call ends the loop.
				using (value.WorkDone.Subscribe(Observer.Create<bool>(_ => workDone = true)))
				{
					obs.OnNext(value);
				}
				if (workDone)
					break;
			}
		}

		/// <summary>
		/// Errors and completion are ignored, so the subject never terminates.
		/// </summary>
		public void OnError(Exception error)
		{
		}

		public void OnCompleted()
		{
		}

		private class DisposeSubscribe : IDisposable
		{
			private readonly TableUpdateFeedbackSubject _subject;
			private readonly IObserver<TableUpdateFeedback> _observer;
			public DisposeSubscribe(TableUpdateFeedbackSubject subject, IObserver<TableUpdateFeedback> observer)
			{
				_subject = subject;
				_observer = observer;
			}

			public void Dispose()
			{
				_subject._list.Remove(_observer);
			}
		}

		public IDisposable Subscribe(IObserver<TableUpdateFeedback> observer)
		{
			// Adding the same observer twice makes two entries, and each Dispose removes one of
			// them.
			_list.Add(observer);
			return new DisposeSubscribe(this, observer);
		}
	}
}
