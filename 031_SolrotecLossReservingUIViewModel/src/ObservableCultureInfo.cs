/*
 * Wraps a culture created from a name so callers can subscribe to its number format. Each
 * NotifyNumberFormatChanged pushes the current NumberFormat, through an Rx Subject that keeps no
 * past values, to the observers subscribed at that moment.
 */
using System;
using System.Globalization;
using System.Reactive.Subjects;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class ObservableCultureInfo: CultureInfo, IObservable<NumberFormatInfo>
    {
        private readonly Subject<NumberFormatInfo> numberFormatInfoSubject;

        public ObservableCultureInfo(string name)
            : base(name)
        {
            numberFormatInfoSubject = new Subject<NumberFormatInfo>();
        }

        public IDisposable Subscribe(IObserver<NumberFormatInfo> observer)
        {
            if (observer == null)
                throw new ArgumentNullException("observer");
            return this.numberFormatInfoSubject.Subscribe(observer);
        }

        public void NotifyNumberFormatChanged()
        {
            numberFormatInfoSubject.OnNext(NumberFormat);
        }
    }
}
