using System;
using System.ComponentModel.Composition;
using Solrotec.Prism.Interfaces;

namespace Solrotec.Prism
{
    /// <summary>
    /// Names the view an exported IViewFactory creates (metadata only; the class carries its own
    /// [Export(typeof(IViewFactory))]).
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ViewFactoryExportAttribute : Attribute, IViewFactoryRegistration
    {
        public ViewFactoryExportAttribute(string viewName)
        {
            ViewName = viewName;
        }

        public string ViewName { get; private set; }
    }
}
