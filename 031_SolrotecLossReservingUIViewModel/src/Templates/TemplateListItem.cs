/*
 * One entry in the template list: a file path and its name without extension, plus two shared
 * entries without a path, for a blank project and for browsing.
 */
using System.IO;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    public class TemplateListItem
    {
        public string Name { get; private set; }
        public string PathName { get; private set; }

        public TemplateListItem(string pathName)
        {
            PathName = pathName;
            Name = Path.GetFileNameWithoutExtension(pathName);
        }

        /// <summary>
        /// Only the two static entries use this constructor, so their PathName stays null.
        /// </summary>
        private TemplateListItem()
        {
        }

        public static TemplateListItem Empty = new TemplateListItem
        {
            Name = "Blank project"
        };
        public static TemplateListItem Browse = new TemplateListItem
        {
            Name = "Browse to existing templates..."
        };
    }
}
