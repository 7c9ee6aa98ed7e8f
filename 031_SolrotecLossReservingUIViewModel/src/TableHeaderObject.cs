namespace Solrotec.LossReserving.UI.ViewModel
{
    using System;
    using System.Linq.Expressions;
    using Infrastructure;
    using Prism.Mvvm;
    using Prism.Commands;
    using Prism.Events;
    using CommonServiceLocator;
    using UI.Common;
    using System.Dynamic;
    using System.Windows;
    using UI.Common.Events;

    /// <summary>
    /// Encapsulates header display data
    /// </summary>
    public class TableHeaderObject : BindableBase
    {
        string _titleOverride;

        private Segment _segment;

        private string _baseTitle;

        private Func<string> _getTitleOverride;

        private TableHeaderObjectParent _parent;

        public string _title;

        /// <summary>
        /// Standard constructor, sets the title of the table header and nothing more
        /// </summary>
        /// <param name="parent">The parent that holds information that TableHeaderObject needs</param>
        /// <param name="getTitleOverride">The function that returns the titleOverride that this class holds</param>
        public TableHeaderObject(TableHeaderObjectParent parent, Func<string> getTitleOverride)
        {
            _parent = parent;
            // A null override function is replaced by one returning null, so SetTitles can call it
            // without a check and the raw title is used.
            if (getTitleOverride == null)
            {
                getTitleOverride = () => { return null; };
            }
            _getTitleOverride = getTitleOverride;
            // Titles are read before subscribing, so the header is filled even when no update
            // event ever arrives.
            SetTitles();

            // Under automation no event subscription is made, so the header only refreshes through
            // an explicit UpdateTableHeader call.
            if (!ObjectManager.isFromAutomation)
            {
                ServiceLocator.Current.GetInstance<IEventAggregator>().
                    GetEvent<UpdateTableHeaderEvent>().
                    Subscribe(UpdateTableHeader);
            }
        }

        private void SetTitles()
        {
            // Only the text after the last ">" is kept, e.g. "Paid > Cumulative > Losses" gives
            // "Losses"; a parent title without ">" is used whole.
            int lastArrowIndex = _parent.Title.LastIndexOf(">");

            if (lastArrowIndex > -1)
            {
                Title = _parent.Title.Substring(lastArrowIndex + 1).Trim();
            }
            else
            {
                Title = _parent.Title;
            }
            _segment = _parent.Segment;
            // The override function is called again on every refresh, so a changed override takes
            // effect on the next update.
            _titleOverride = _getTitleOverride();
        }

        /// <summary>
        /// Constructor that also stores a base title
        /// </summary>
        /// <param name="parent">The parent that holds information that TableHeaderObject needs</param>
        /// <param name="getTitleOverride">The function that returns the titleOverride that this class holds</param>
        /// <param name="title">The base title of the table header</param>
        public TableHeaderObject(TableHeaderObjectParent parent, Func<string> getTitleOverride, string title) : this(parent, getTitleOverride)
        {
            _baseTitle = title;
        }

        /// <summary>
        /// A header that shows the parent's title with no override.
        /// </summary>
        public TableHeaderObject(TableHeaderObjectParent parent) : this(parent, null)
        {
        }

        protected TableHeaderObject() { }

        /// <summary>
        /// The title of the table header
        /// </summary>
        public string Title { get { return GetInternalTitle(); } private set { _title = value; } }

        /// <summary>
        /// With an override such as "{0} (net)" and a title of "Losses", the result is "Losses
        /// (net)"; an override without {0} replaces the title entirely.
        /// </summary>
        protected virtual string GetInternalTitle()
        {
            if (_titleOverride == null)
            {
                return _title;
            }
            //The override is a format string where {0} stands for _title.
            return string.Format(_titleOverride, _title);
        }

        /// <summary>
        /// Returns null when the segment or its owner is missing; CompanyName and Evaluation then
        /// return an empty string.
        /// </summary>
        private ProjectSettings GetSettings()
        {
            if (_segment != null && _segment.Owner != null)
            {
                return _segment.Owner.Settings;
            }
            return null;
        }
        public string CompanyName
        {
            get
            {
                var settings = GetSettings();
                if (settings != null)
                {
                    return settings.CompanyName;
                }
                return string.Empty;
            }
        }
        public string BusinessUnit
        {
            get
            {
                if (_segment != null)
                {
                    return _segment.BusinessUnit;
                }
                return string.Empty;
            }
        }
        public string Description
        {
            get
            {
                if (_segment != null)
                {
                    return _segment.Description;
                }
                return string.Empty;
            }
        }
        public string Description2
        {
            get
            {
                if (_segment != null)
                {
                    return _segment.Description2;
                }
                return string.Empty;
            }
        }
        public string Evaluation
        {
            get
            {
                var settings = GetSettings();
                if (settings == null)
                {
                    return string.Empty;
                }
                return string.Format("Evaluation as of {0}", settings.AsOfDate);
            }
        }
        public override string ToString()
        {
            return Title;
        }

        public string BaseTitle
        {
            get
            {
                return _baseTitle;
            }
            set
            {
                _baseTitle = value;
            }
        }

        /// <summary>
        /// Replaces the title text and notifies that the title changed
        /// </summary>
        /// <param name="titleOverride">The new title text</param>
        public void SetTitleOverride(string titleOverride)
        {
            // This writes the base title text, not _titleOverride, so any format override still
            // wraps the new text.
            _title = titleOverride;
            OnPropertyChanged(() => Title);
        }

        /// <summary>
        /// Called when the table header update event is published; refreshes the titles
        /// </summary>
        /// <param name="o">The object passed with the event</param>
        protected virtual void UpdateTableHeader(object o)
        {
            SetTitles();
            // An empty property name tells bindings that every property changed, so company, unit,
            // descriptions and evaluation refresh with the title.
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Just sets the titles to the current information
        /// </summary>
        public void UpdateTableHeader()
        {
            UpdateTableHeader(null);
        }
    }
}
