/*
 * Change-notifying object exposing its Node, title and UID, plus settable DataNode and ModelsNode.
 */
using System.ComponentModel;

namespace Solrotec.LossReserving.UI.Common
{
    public interface ISupportNode : INotifyPropertyChanged
    {
        Node Node { get; }

        string Title { get; }

        string UID { get; }

        Node DataNode { get; set; }

        Node ModelsNode { get; set; }
    }
}
