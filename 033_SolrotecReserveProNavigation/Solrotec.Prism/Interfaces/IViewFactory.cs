namespace Solrotec.Prism.Interfaces
{
    /// <summary>
    /// Creates a view on request, for views a region gets only when the user asks for them (the
    /// Shell's Collection Library).
    /// </summary>
    public interface IViewFactory
    {
        object CreateView();
    }
}
