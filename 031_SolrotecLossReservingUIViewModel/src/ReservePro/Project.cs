using System;

namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
    /// <summary>
    /// A segment's ReservePro engine project as a data object of the project file. It is saved as
    /// the ReservePro_Project data object of the segment, with the layer the segment shows (the
    /// "Layer" property that the file loader reads back), and hands the engine project to the
    /// segment's tables. The segment model owns the engine project and disposes it.
    /// </summary>
    public class Project : VMBase, IDisposable
    {
        private global::Solrotec.ReservePro.ObjectModel.Project _project;

        /// <summary>
        /// With no engine project one is created with the project's structure and tagged with the
        /// segment's UID.
        /// </summary>
        public Project(Segment segment, global::Solrotec.ReservePro.ObjectModel.Project project)
            : base(segment)
        {
            _project = project ?? ObjectManager.Instance.ProjectModel.CreateProject(Guid.Parse(segment.UID));
        }

        protected override eDataObjectType _ExportID
        {
            get { return eDataObjectType.ReservePro_Project; }
        }

        public global::Solrotec.ReservePro.ObjectModel.Project GetRPProject()
        {
            return _project;
        }

        /// <summary>
        /// The engine layer by name; a name that is no layer leaves the layer as it is.
        /// </summary>
        public string Layer
        {
            get { return _project?.GetLayer().ToString(); }
            set
            {
                global::Solrotec.ReservePro.ObjectModel.Layer layer;
                if (_project != null && Enum.TryParse(value?.Replace('\n', ' ').Trim(), true, out layer))
                {
                    _project.SelectLayer(layer);
                }
            }
        }

        /// <summary>
        /// Interpolation follows the project's exposure period type (accident or policy). The
        /// engine's options are read, given that period type and saved to every open project.
        /// </summary>
        public static void SetInterpolationOptions(ProjectSettings settings)
        {
            var options = global::Solrotec.ReservePro.Services.XEngine.CreateInterpolationOptions();
            options.PeriodType = settings.ExpoType.Deterministic;
            options.Save();
        }

        public override void Serialize(Serializer serializer, bool isLoading)
        {
            serializer.Serialize(() => Layer);
        }

        public void Dispose()
        {
            _project = null;
        }
    }
}
