using System.Runtime.CompilerServices;

// The tests read the load requests the segment picker makes (internal to the data loading).
[assembly: InternalsVisibleTo("Solrotec.LossReserving.UI.ViewModel.Tests")]
