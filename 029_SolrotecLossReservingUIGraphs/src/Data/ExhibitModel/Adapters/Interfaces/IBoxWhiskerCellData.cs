using System;
using System.ComponentModel;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Interfaces
{
    /// <summary>
    /// Интерфейч чарта для отображения идентификационная информации об окне данных Box Whisker
    /// </summary>
    public interface IBoxWhiskerCellData : ICellData, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Open and Close are the box edges, High and Low are the whiskers, and Median is drawn
        /// inside the box.
        /// </summary>
        double High { get; set; }
        double Low { get; set; }
        double Open { get; set; }
        double Close { get; set; }
        double Median { get; set; }
    }
}
