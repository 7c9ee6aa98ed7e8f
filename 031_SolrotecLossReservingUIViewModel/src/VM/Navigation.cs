namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    /// <summary>
    /// The collections tree of the project, or of the system collection library. The project tree
    /// starts with an empty root; the system tree has none until the library file is read, and
    /// every node read into it is a system node. Only the project tree is written to the project
    /// file.
    /// </summary>
    public class Navigation : VMBase
    {
        private readonly bool _isSystem;
        private NavNodeElement _navigationRoot;

        public Navigation()
            : this(false)
        {
        }

        public Navigation(bool system)
            : base(null)
        {
            _isSystem = system;
            if (!system)
            {
                _navigationRoot = new NavNodeElement();
            }
        }

        public NavNodeElement NavigationRoot
        {
            get { return _navigationRoot; }
            set
            {
                _navigationRoot = value;
                OnPropertyChanged(() => NavigationRoot);
            }
        }

        protected override eDataObjectType _ExportID =>
            _isSystem ? eDataObjectType.SystemNavigation : eDataObjectType.Navigation;

        public void Initialize(NavNodeElement root)
        {
            NavigationRoot = root;
        }

        /// <summary>
        /// The root is the first property written, so it is the data object's first element.
        /// </summary>
        public override void Serialize(Serializer s, bool isLoading)
        {
            if (!isLoading && _isSystem)
                return;

            var root = isLoading ? new NavNodeElement() : NavigationRoot;
            s.Serialize(() => root, "NavigationRoot");

            if (isLoading)
            {
                if (_isSystem)
                    root.MarkAsSystemNode();
                NavigationRoot = root;
            }
        }
    }
}
