namespace Solrotec.Prism.Interfaces
{
    /// <summary>
    /// The metadata of an IViewFactory export: the name of the view it creates.
    /// </summary>
    public interface IViewFactoryRegistration
    {
        string ViewName { get; }
    }
}
