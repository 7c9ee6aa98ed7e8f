/*
 * Two application exceptions that carry error lists: one of TemplateError items, the other of
 * TableError items.
 */
using System;
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public class TemplateException : ApplicationException
    {
        public IList<TemplateError> Errors { get; set; }
    }

    public class TemplateMergeException: ApplicationException
    {
        public IList<TableError> Errors { get; set; }
    }
}
