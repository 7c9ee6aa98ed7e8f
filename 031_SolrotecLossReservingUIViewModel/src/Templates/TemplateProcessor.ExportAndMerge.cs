/*
 * Writes the model's table definitions and its collection folder tree to an indented JSON template
 * file, and applies or merges templates back into the model. Export dispatches each catalog item
 * by DataObjectType into the "inputs", "exhibits", "methods" or "reports" array, collects every
 * per-item failure, and throws them together at the end. The folder tree is exported recursively,
 * with each composite view written as its size and cell tokens. On import, tables are created
 * first and collections second, and each folder is either reused (renamed and cleared) or created.
 * The methods share the class fields root, compMgr, rootFolder, definitionManager, initializer,
 * localNameSpace and topLevelFolders.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Navigation;
using Solrotec.LossReserving.UI.ViewModel.VM;
using CommonServiceLocator;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public partial class TemplateProcessor : ITemplateProcessor
    {
        /// <summary>
        /// Creates an empty array, attaches it to obj under name and returns it, so callers fill it
        /// in place. JObject.Add throws if obj already has that name.
        /// </summary>
        private JArray AddArrayProperty(JObject obj, string name)
        {
            var arr = new JArray();
            obj.Add(name, arr);
            return arr;
        }

        public void ExportTemplate(string templateFileName)
        {
            // The template is built from every table before the file name is checked, so export
            // errors still throw as a TemplateException when no file is written.
            var template = BuildTemplate(EnumerateTables());

            if (!string.IsNullOrWhiteSpace(templateFileName))
            {
                if (this.rootFolder != null)
                {
                    // A "folders" key is added only when a root folder exists and at least one
                    // top-level folder was exported, because ExportCompositeFolders returns null
                    // otherwise.
                    var compViews = this.ExportCompositeFolders(this.rootFolder.Folders);
                    if (compViews != null)
                    {
                        template.Add("folders", compViews);
                    }
                }

                JsonSerializer serializer
                    = JsonSerializer.CreateDefault(
                        new JsonSerializerSettings { Formatting = Formatting.Indented });

                // File.CreateText overwrites any existing file, and the using block disposes the
                // writer after serialization.
                using (var writer = System.IO.File.CreateText(templateFileName))
                    serializer.Serialize(writer, template);
            }
        }

        /// <summary>
        /// An item whose exporter returns null, such as a method or scalar with no definition, adds
        /// nothing because AddTemplate drops nulls. Exceptions are caught per item, so one failing
        /// table does not hide failures in the others. If any item failed, the partly built
        /// template is discarded and a single TemplateException carries every error.
        /// </summary>
        private JObject BuildTemplate(IEnumerable<CatalogItem> tablesToExport)
        {
            var errors = new List<TemplateError>();
            var template = new JObject();
            var inputs = AddArrayProperty(template, "inputs");
            var exhibits = AddArrayProperty(template, "exhibits");
            var methods = AddArrayProperty(template, "methods");
            var reports = AddArrayProperty(template, "reports");

            foreach (var catalogItem in tablesToExport)
            {
                try
                {
                    // Input and LookupTable share ExportInput. Scalars also go into "inputs", but
                    // they are marked with arrayType "scalar".
                    switch (catalogItem.DataObjectType)
                    {
                        case DataObjectType.Input:
                        case DataObjectType.LookupTable:
                            AddTemplate(inputs, ExportInput(catalogItem));
                            break;
                        case DataObjectType.Scalar:
                            AddTemplate(inputs, ExportScalar(catalogItem));
                            break;
                        case DataObjectType.Exhibit:
                            AddTemplate(exhibits, ExportExhibit(catalogItem));
                            break;
                        case DataObjectType.Method:
                            AddTemplate(methods, ExportMethod(catalogItem));
                            break;
                        case DataObjectType.Report:
                            AddTemplate(reports, ExportReport(catalogItem));
                            break;
                        default:
                            // Inside the switch, continue moves to the next catalog item, so types
                            // not listed here are silently skipped.
                            continue;
                    }
                }
                catch (Exception ex)
                {
                    errors.Add(new TemplateError(catalogItem, ex));
                }
            }

            if (errors.Count > 0)
                throw new TemplateException() { Errors = errors };

            return template;
        }

        /// <summary>
        /// With a list, the tables are passed through the definition manager's ExpandDependencies.
        /// Without one, GetAllTables is used. ExportTemplate calls this with no argument.
        /// </summary>
        private IEnumerable<CatalogItem> EnumerateTables(
            IEnumerable<CatalogItem> tablesToExport = null)
        {
            if (tablesToExport != null)
                return this.root.Value.DefinitionManager.ExpandDependencies(tablesToExport);
            return this.root.Value.DefinitionManager.GetAllTables();
        }

        private JArray ExportCompositeFolders(IEnumerable<ICollectionsFolder> folders)
        {
            var cVArr = new JArray();
            foreach (var folder in folders)
            {
                var cVlist = this.ExportFolder(folder);
                if (cVlist != null)
                    cVArr.Add(cVlist);
            }

            // Returns null instead of an empty array so the caller can omit the key. ExportFolder
            // never returns null, so any non-empty input gives a non-null result.
            return cVArr.Count > 0 ? cVArr : null;
        }


        private ICompositeView GetCompositeView(ICompositeViewReference compositeViewReference)
            => this.compMgr.Value.GetCompositeView(compositeViewReference.Id);

        /// <summary>
        /// Produces {"name", "nodes": [...]} and recurses into subfolders. Leaf nodes are exported
        /// as composite view references and all other nodes as folders.
        /// </summary>
        private JObject ExportFolder(ICollectionsFolder folder)
        {
            var folderObj = new JObject { { "name", folder.Name } };
            var items = AddArrayProperty(folderObj, "nodes");

            foreach (var node in folder.ChildNodes)
            {
                var item = node.IsLeaf ? this.ExportCompositeView(node as ICompositeViewReference)
                    : this.ExportFolder(node as ICollectionsFolder);

                if (item != null)
                    items.Add(item);
            }

            return folderObj;
        }

        private JObject ExportCompositeView(ICompositeViewReference colRef)
        {
            var obj = new JObject { { "name", colRef.Name } };
            // A system link is written only as its name and systemId. Any other reference is
            // resolved through compMgr and written with its size and cells.
            if (colRef.IsSystemLink)
                obj.Add("systemId", colRef.Id);
            else
            {
                var cV = this.GetCompositeView(colRef);
                // "dim" stores columns first: a view with 2 columns and 3 rows is written as [2,
                // 3].
                obj.Add("dim", new JArray(cV.Cols, cV.Rows));
                obj.Add("views", this.ExportCompositeCells(cV));
            }

            return obj;
        }

        /// <summary>
        /// Each cell becomes {"row", "column", "token"}, in the order the view lists them.
        /// </summary>
        private JArray ExportCompositeCells(ICompositeView view)
        {
            var itemList = new JArray();
            foreach (var element in view.Views)
            {
                var cellObj = new JObject();
                cellObj.Add("row", element.Row);
                cellObj.Add("column", element.Column);
                cellObj.Add("token", this.ExportToken(element.Token));
                itemList.Add(cellObj);
            }

            return itemList;
        }

        /// <summary>
        /// Each helper returns null when the as-cast fails, so ?? tries RPToken, then
        /// ViewReference, and throws ArgumentException for any other token type.
        /// </summary>
        private JObject ExportToken(Token token)
            => this.ExportRpToken(token as RPToken)
                ?? this.ExportViewRef(token as ViewReference)
                ?? throw new ArgumentException($"Unknown token type: {token.GetType().FullName}");

        private JObject ExportRpToken(RPToken rpToken)
            => rpToken == null
                ? null
                : new JObject { { "rpid", rpToken.RPID }, { "name", rpToken.Name } };

        /// <summary>
        /// viewType is written as "Namespace.Type, AssemblyName", the partially qualified form that
        /// Type.GetType accepts, without version or key.
        /// </summary>
        private JObject ExportViewRef(ViewReference viewRef)
            => viewRef == null
                ? null
                : new JObject
                {
                    { "name", viewRef.Name },
                    { "viewType", viewRef.ViewType.FullName + ", " + viewRef.ViewType.Assembly.GetName().Name },
                    { "dataPath", viewRef.DataPath },
                    { "tag", viewRef.Tag },
                };

        private void AddTemplate(JArray list, JObject template)
        {
            if (template != null)
            {
                list.Add(template);
            }
        }

        /// <summary>
        /// Reports go through ExportMethod, so whether "type"/"ultimate" or "basis" is written
        /// depends on the definition's UltimateIndex, not on the catalog type.
        /// </summary>
        private JObject ExportReport(CatalogItem ci)
        {
            // Report and Method are exported the same way
            return ExportMethod(ci);
        }

        private JObject ExportMethod(CatalogItem ci)
        {
            var definitionManager = this.root.Value.DefinitionManager;
            // A missing definition returns null, and BuildTemplate then adds nothing for this
            // item.
            var method = definitionManager.GetMethodDefinition(ci.Id);
            if (method == null)
            {
                return null;
            }

            var template = InitializeTemplate(ci.DisplayId, method.Name, method.ShortName);
            // UltimateIndex decides the variant. With it, the method type name and the name of the
            // ultimate column are written; for example, index 4 writes Columns[4].Name. Without
            // it, the report basis name is written.
            if (method.UltimateIndex.HasValue)
            {
                template.Add("type", ((MethodType)method.MethodType).ToString());
                template.Add("ultimate", method.Columns[method.UltimateIndex.Value].Name);
            }
            else
            {
                template.Add("basis", ((ReportBasis)method.Basis).ToString());
            }

            template.Add("columns", this.ExportColumns(method.Columns, this.root.Value));

            return template;
        }

        /// <summary>
        /// Only columns that have a Formula are exported. MethodNameSpace is built over those same
        /// columns, so formula references to sibling columns resolve to names. index is the 1-based
        /// position in this filtered list and still advances when a column fails. All failures are
        /// raised together as one Exception with the tuples in Data["errors"]. BuildTemplate
        /// records that exception against the catalog item.
        /// </summary>
        private JArray ExportColumns(IEnumerable<ColumnDefinition> columns, INameSpace parentSpace)
        {
            var definedColumns = columns.Where(c => c.Formula != null).ToArray();
            var errors = new List<Tuple<int, ColumnDefinition, Exception>>();

            var nameSpace = new MethodNameSpace(parentSpace, definedColumns);
            var result = new JArray();
            var index = 1;
            foreach (var column in definedColumns)
            {
                try
                {
                    var template = InitializeTemplate(null, column.Name);
                    template.Add("decimals", (int)column.ShowDecimals);
                    template.Add("displayType", DisplayTypeName(column.DisplayType));
                    // The filter already excludes null formulas, so this check only leaves out
                    // "formula" for an empty token list.
                    if (column.Formula != null && column.Formula.Count > 0)
                    {
                        template.Add("formula", SerializeFormula(column.Formula, nameSpace));
                    }

                    template.Add("header", SplitHeader(column.Header));
                    template.Add("hidden", column.Hidden);
                    template.Add("readOnly", column.IsReadOnly);
                    // Totals and statistics are written as their enum names from ToString.
                    template.Add("totals", column.TotalingType.ToString());
                    template.Add("stats", column.IncludedStatistics.ToString());
                    result.Add(template);
                }
                catch (Exception ex)
                {
                    errors.Add(new Tuple<int, ColumnDefinition, Exception>(index, column, ex));
                }
                ++index;
            }

            if (errors.Count > 0)
            {
                var ex = new Exception("Column export failure") { Data = { ["errors"] = errors } };
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Splits on '\n' and trims each line, which also removes the '\r' of a CRLF pair. For
        /// example, "Paid\r\nLosses" becomes ["Paid", "Losses"]. A blank header gives [""], never
        /// an empty array.
        /// </summary>
        private JArray SplitHeader(string header)
        {
            var arr = new JArray();
            if (string.IsNullOrWhiteSpace(header))
            {
                arr.Add(string.Empty);
            }
            else
            {
                foreach (var line in header.Split('\n'))
                {
                    arr.Add(line.Trim());
                }
            }

            return arr;
        }

        private JObject ExportExhibit(CatalogItem ci)
        {
            var tableDef = root.Value.DefinitionManager.GetTableDefinition(ci.Id);
            var template = InitializeTemplate(ci.DisplayId, tableDef.Name, tableDef.ShortName);
            template.Add("exhibitType", tableDef.ExhibitType.ToString());
            // DisplayDecimals true is written as -1 and false as 0. ExportScalar and ExportInput
            // use the same encoding.
            template.Add("decimals", tableDef.DisplayDecimals ? -1 : 0);
            template.Add("displayType", DisplayTypeName(tableDef.DisplayType));
            if (tableDef.Formula != null && tableDef.Formula.Count > 0)
            {
                template.Add("formula", SerializeFormula(tableDef.Formula, root.Value));
            }

            // "factors" is present only when HasSDF is true. Readers should treat a missing key as
            // false.
            if (tableDef.HasSDF)
            {
                template.Add("factors", true);
            }

            return template;
        }

        /// <summary>
        /// Returns null when the id has no table definition. Otherwise the output has the same
        /// shape as an input, but arrayType is fixed to "scalar" and no shape, resize or totals
        /// keys are written.
        /// </summary>
        private JObject ExportScalar(CatalogItem ci)
        {
            var definitionManager = this.root.Value.DefinitionManager;
            var tableDef = definitionManager.GetTableDefinition(ci.Id);
            if (tableDef == null)
            {
                return null;
            }

            var template = InitializeTemplate(ci.DisplayId, tableDef.Name, tableDef.ShortName);
            template.Add("decimals", tableDef.DisplayDecimals ? -1 : 0);
            template.Add("displayType", DisplayTypeName(tableDef.DisplayType));
            if (tableDef.Formula != null && tableDef.Formula.Count > 0)
            {
                template.Add("formula", SerializeFormula(tableDef.Formula, root.Value));
            }

            template.Add("arrayType", "scalar");

            return template;
        }

        private JObject ExportInput(CatalogItem ci)
        {
            var tableDef = root.Value.DefinitionManager.GetTableDefinition(ci.Id);
            var template = InitializeTemplate(ci.DisplayId, tableDef.Name, tableDef.ShortName);
            template.Add("decimals", tableDef.DisplayDecimals ? -1 : 0);
            template.Add("displayType", DisplayTypeName(tableDef.DisplayType));
            if (tableDef.Formula != null && tableDef.Formula.Count > 0)
            {
                template.Add("formula", SerializeFormula(tableDef.Formula, root.Value));
            }

            // Any shape other than the two rectangular cases is written as "triangle". A 1-column
            // rectangle maps to "row" and a 2-column rectangle maps to "column".
            var arrayType = "triangle";
            switch (tableDef.Shape)
            {
                case ValueShape.Rectangular_1_Column:
                    arrayType = "row";
                    break;
                case ValueShape.Rectangular_2_Column:
                    arrayType = "column";
                    break;
            }

            template.Add("arrayType", arrayType);
            if (tableDef.IsResizable)
            {
                template.Add("resizable", true);
            }

            // Shapes whose numeric enum value is above 4 also get their enum name under
            // "extendedShape", alongside arrayType.
            if ((int)tableDef.Shape > 4)
            {
                template.Add("extendedShape", tableDef.Shape.ToString());
            }

            // "resizable" and "displayTotals" are written only when true, never as false.
            if (root.Value.DefinitionManager.FdaDisplayTotals(ci.Id))
            {
                template.Add("displayTotals", true);
            }

            return template;
        }

        /// <summary>
        /// Joins the tokens with single spaces and skips null tokens. A token with a RefId is
        /// written as its unique name from ns, and any other token as its User text. The reference
        /// that directly follows a function token is wrapped in parentheses, so [fn, ref X] gives
        /// "fn (X)". A skipped null does not reset isFunction. The trailing space is removed, and
        /// the string goes through ParseExpression, so anything it throws becomes an export error
        /// for the item.
        /// </summary>
        private string SerializeFormula(IList<FormulaToken> formula, INameSpace ns)
        {
            bool isFunction = false;
            StringBuilder sb = new StringBuilder();
            if (formula != null)
            {
                foreach (FormulaToken token in formula)
                {
                    if (token == null)
                    {
                        continue;
                    }

                    if (token.RefId.HasValue)
                    {
                        var uName = ns.GetUniqueName(token);
                        if (isFunction)
                        {
                            sb.Append('(').Append(uName).Append(')');
                        }
                        else
                        {
                            sb.Append(uName);
                        }
                    }
                    else
                    {
                        sb.Append(token.User);
                    }

                    // The flag is set after the current token is written, so it affects only the
                    // next token.
                    isFunction = FormulaBuilderVM.IsFunction(token);
                    sb.Append(' ');
                }
            }

            if (sb.Length > 0 && sb[sb.Length - 1] == ' ')
            {
                // truncate the last separator
                sb.Length -= 1;
            }

            var result = sb.ToString();
            TableTemplateBase.ParseExpression(result);
            return result;
        }

        /// <summary>
        /// Resolves through the root namespace, not a MethodNameSpace, so it knows nothing of
        /// method columns.
        /// </summary>
        private string GetUniqueName(FormulaToken token)
        {
            return root.Value.GetUniqueName(token);
        }

        /// <summary>
        /// The display type as templates write it, the names GetDisplayType reads back ("Currency",
        /// "Percent"). DisplayType has two names for a percentage, so ToString may give either.
        /// </summary>
        private static string DisplayTypeName(DisplayType displayType)
        {
            return displayType == DisplayType.Percent ? nameof(DisplayType.Percent) : displayType.ToString();
        }

        /// <summary>
        /// The output always has "name". "id" is added only when given (columns pass null).
        /// "shortName" is trimmed and left out when blank.
        /// </summary>
        private JObject InitializeTemplate(int? id, string name, string shortName = null)
        {
            var template = new JObject(new JProperty("name", name));

            if (id != null)
            {
                template.Add("id", id);
            }

            if (!string.IsNullOrWhiteSpace(shortName))
            {
                template.Add("shortName", shortName.Trim());
            }

            return template;
        }

        /// <summary>
        /// Normalizes a dynamic value into a sequence. Null gives an empty sequence and a
        /// non-enumerable value gives a one-element array. Anything else is Cast&lt;T&gt;, which
        /// throws on elements that are not T. A string counts as IEnumerable.
        /// </summary>
        private IEnumerable<T> EnumerateDynamic<T>(dynamic list)
        {
            if (list == null)
            {
                return Enumerable.Empty<T>();
            }

            if (!(list is System.Collections.IEnumerable enumArr))
            {
                return new T[] { list };
            }

            return enumArr.Cast<T>();
        }

        /// <summary>
        /// Tables are created before collections. Collections are rebuilt only when a root folder
        /// is set.
        /// </summary>
        public void ApplyTemplate()
        {
            this.localNameSpace.CreateTables();
            if (this.rootFolder != null)
            {
                this.CreateCollections();
            }
        }

        /// <summary>
        /// Runs the same merge as MergeTemplate against a manager from CreatePreviewObjectManager.
        /// The finally block disposes that manager if it implements IDisposable. When includeNew is
        /// true, the existing user-defined primary tables are passed to CreateTables; otherwise
        /// null is passed.
        /// </summary>
        public IList<TableError> PreviewMerge(bool includeNew = false)
        {
            IObjectDefinitionManager odm = this.definitionManager.CreatePreviewObjectManager();
            try
            {
                var result = this.initializer(new RootNameSpace(odm), ConflictMode.Merge);
                var errors = result.CreateTables(includeNew ? ListExistingTables(odm) : null);
                return errors;
            }
            finally
            {
                (odm as IDisposable)?.Dispose();
            }
        }

        /// <summary>
        /// The query is lazy. It is evaluated only when CreateTables enumerates it, which in
        /// PreviewMerge happens inside the try, before the preview manager is disposed.
        /// </summary>
        private IEnumerable<CatalogItem> ListExistingTables(IObjectDefinitionManager odm)
        {
            var list = odm
                .GetCatalogRoot()
                .TraverseLeafs()
                .Where(ci => ci.IsUserDefined && ci.DataObjectType.IsPrimaryType());
            return list;
        }

        /// <summary>
        /// Merges into the live definitionManager and then calls NotifyNavigationChanged so
        /// navigation reflects the new tables. The manager is shared, so it is not disposed here.
        /// </summary>
        public IList<TableError> MergeTemplate(bool includeNew = false)
        {
            IObjectDefinitionManager odm = this.definitionManager;
            var result = this.initializer(new RootNameSpace(odm), ConflictMode.Merge);
            var errors = result.CreateTables(includeNew ? ListExistingTables(odm) : null);

            odm.NotifyNavigationChanged();
            return errors;
        }

        private void CreateCollections()
        {
            // Each top-level folder template is merged into rootFolder in template order.
            if (this.topLevelFolders.Count() > 0)
                foreach (var folderTemplate in this.topLevelFolders)
                {
                    this.UpdateFolder(this.rootFolder, folderTemplate);
                }
        }

        /// <summary>
        /// Reuses the matching folder or creates one. A reused folder has already been renamed and
        /// cleared by GetCollectionFolder, so its children are rebuilt from the template. A
        /// collection's Views are replaced with the template's list. System links return null and
        /// get no views. Any child that is not a collection template is recursed into as a folder.
        /// </summary>
        private void UpdateFolder(ICollectionsFolder folderList, FolderTemplate folderTemplate)
        {
            var collectionFolder = this.GetCollectionFolder(folderList, folderTemplate) ??
                                   this.CreateCollectionFolder(folderList, folderTemplate);

            foreach (var child in folderTemplate.ChildNodes)
            {
                if (child is CollectionTemplate collTemplate)
                {
                    var collection = this.GetCollection(collectionFolder, collTemplate) ??
                                     this.CreateCollection(collectionFolder, collTemplate);
                    if (collection != null)
                        collection.Views = collTemplate.Views.ToList<ICompositeElement>();
                }
                else
                {
                    this.UpdateFolder(collectionFolder, child as FolderTemplate);
                }
            }
        }

        /// <summary>
        /// A system reference only adds a link to the folder and returns null. Otherwise a new
        /// composite view is created in compMgr, registered in the folder by its Id, and then given
        /// the template's name and size.
        /// </summary>
        private ICompositeView CreateCollection(ICollectionsFolder folder,
            CollectionTemplate collectionTemplate)
        {
            if (collectionTemplate.SystemRef != null)
            {
                folder.CreateSystemLink(collectionTemplate.SystemRef.Value, collectionTemplate.Name);
                return null;
            }

            var collection = this.compMgr.Value.CreateCompositeView(collectionTemplate.Name);
            folder.CreateCollection(collection.Id, collectionTemplate.Name);
            UpdateCollection(collection, collectionTemplate);
            return collection;
        }

        /// <summary>
        /// Copies the template's name and row and column counts onto the view. It does not touch
        /// the view's cells.
        /// </summary>
        private static void UpdateCollection(
            ICompositeView collection, CollectionTemplate collectionTemplate)
        {
            collection.Name = collectionTemplate.Name;
            collection.Rows = collectionTemplate.RowCount;
            collection.Cols = collectionTemplate.ColumnCount;
        }

        /// <summary>
        /// Looks up the template Id in the folder and resolves it through compMgr. It returns null
        /// if either step finds nothing, and a found view is resized and renamed.
        /// </summary>
        private ICompositeView GetCollection(ICollectionsFolder folder, CollectionTemplate collectionTemplate)
        {
            var collRef = folder.GetCollection(collectionTemplate.Id);
            if (collRef == null)
                return null;
            var collection = this.GetCompositeView(collRef);
            if (collection != null)
                UpdateCollection(collection, collectionTemplate);
            return collection;
        }

        private ICollectionsFolder CreateCollectionFolder(ICollectionsFolder folderList, FolderTemplate folderTemplate)
        {
            return folderList.CreateFolder(folderTemplate.Id, folderTemplate.Name);
        }

        private ICollectionsFolder GetCollectionFolder(ICollectionsFolder folderList, FolderTemplate folderTemplate)
        {
            // With a blank Id, the match is the first direct subfolder whose name is exactly equal
            // (ordinal, case-sensitive). Otherwise the folder is looked up by Id.
            var collectionFolder = (string.IsNullOrWhiteSpace(folderTemplate.Id))
                ? folderList.Folders.FirstOrDefault(f => string.Equals(f.Name, folderTemplate.Name))
                : folderList.GetFolder(folderTemplate.Id);
            if (collectionFolder != null)
            {
                collectionFolder.Name = folderTemplate.Name;
                collectionFolder.ClearContent();
            }

            return collectionFolder;
        }

        /// <summary>
        /// Returns an empty list when list is not an IEnumerable&lt;dynamic&gt;. A JArray passes
        /// this check through covariance, since IEnumerable&lt;JToken&gt; converts to
        /// IEnumerable&lt;object&gt;. Each item goes through loadItem, and its result is cast to T.
        /// </summary>
        private IEnumerable<T> LoadTemplates<T>(dynamic list, Func<dynamic, T> loadItem)
            where T : TableTemplateBase, new()
        {
            var result = new List<T>();
            if (!(list is IEnumerable<dynamic> enumerable))
            {
                return result;
            }

            result.AddRange(enumerable.Select(item => (T)loadItem(item)));
            return result;
        }
    }
}
