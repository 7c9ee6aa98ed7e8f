/*
 * Reads a JSON project template and turns its inputs, exhibits, methods and reports sections into
 * table templates, held in a namespace layered over a root namespace that is built lazily.
 * ImportTemplate reads the file and passes the parsed object to LoadTemplate. LoadTemplate also
 * swaps in an initializer that can build a namespace over any parent, with the same templates and
 * a chosen conflict mode. Until a template is loaded, the initializer yields an empty namespace.
 * ImportTemplate refuses a second template once localNameSpace is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonServiceLocator;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Navigation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Belnevan.Client.Common.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public partial class TemplateProcessor : ITemplateProcessor
    {
        /// <summary>
        /// Built from definitionManager on first access to Value.
        /// </summary>
        private Lazy<INameSpace> root;
        private readonly Lazy<ICompositeManager> compMgr;

        private IObjectDefinitionManager definitionManager;
        private NameSpace localNameSpace;
        private Func<INameSpace, ConflictMode, NameSpace> initializer = EmptyNamespace;
        private IEnumerable<FolderTemplate> topLevelFolders;
        private readonly ICollectionsFolder rootFolder;

        /// <summary>
        /// A processor for tables only, with no collections folder.
        /// </summary>
        public TemplateProcessor(IObjectDefinitionManager definitionManager)
            : this(definitionManager, null)
        {
        }

        public TemplateProcessor
        (
            IObjectDefinitionManager definitionManager,
            ICollectionsFolder collectionsRoot
        )
        {
            this.definitionManager = definitionManager;

            this.root = new Lazy<INameSpace>(() => new RootNameSpace(definitionManager));

            // The composite manager is resolved from the service locator only when first used, so
            // construction does not need the locator to be ready.
            this.compMgr = new Lazy<ICompositeManager>(() => ServiceLocator.Current.GetInstance<ICompositeManager>());
            this.rootFolder = collectionsRoot;
            this.ExhibitTemplates = new List<ExhibitTemplate>();
        }

        public List<ExhibitTemplate> ExhibitTemplates { get; set; }

        public void ImportTemplate(string projectTemplate)
        {
            if (this.localNameSpace != null) throw new InvalidOperationException("Only support importing a single template");

            var templateConfig = File.ReadAllText(projectTemplate);

            dynamic template = JsonConvert.DeserializeObject(templateConfig);

            LoadTemplate(template);
        }
        public int LoadTemplate(dynamic template)
        {
            var templates = new List<ITableTemplate>();

            templates.AddRange(LoadTemplates<InputTemplate>(template.inputs, new Func<dynamic, InputTemplate>(CreateInputTemplate)));

            templates.AddRange(LoadTemplates<ExhibitTemplate>(template.exhibits, new Func<dynamic, ExhibitTemplate>(CreateExhibitTemplate)));

            templates.AddRange(LoadTemplates<MethodTemplate>(template.methods, new Func<dynamic, MethodTemplate>(CreateMethodTemplate)));

            templates.AddRange(LoadTemplates<ReportTemplate>(template.reports, new Func<dynamic, ReportTemplate>(CreateReportTemplate)));


            // The closure captures this same templates list, so every namespace it builds shares
            // these templates.
            this.initializer = (ns, conflictMode) => new NameSpace(ns, templates)
            {
                ConflictMode = conflictMode
            };

            // Reading root.Value here forces the root namespace to be created.
            this.localNameSpace = new NameSpace(this.root.Value, templates);
            this.topLevelFolders = this.LoadCompositeFolders(template.folders);
            

            // Total across all four sections; for example, 2 inputs, 3 exhibits, 0 methods and 1
            // report return 6.
            return templates.Count;
        }

        private static NameSpace EmptyNamespace(INameSpace root, ConflictMode conflictMode)
        {
            return new NameSpace(root, Enumerable.Empty<ITableTemplate>());
        }
    }
}
