/*
 * A WPF data provider that creates a GraphDataObject through its parameterless constructor, giving
 * bindings an empty graph data object.
 */
using System.Windows.Data;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class ResidualGraphDataProvider : ObjectDataProvider
    {
        public ResidualGraphDataProvider()
        {
            ObjectType = typeof(GraphDataObject);
        }

        protected void OnUpdate()
        {
        }
    }
}
