/*
 * Holds a file name and its path, and the name-only constructor sets the path to an empty string.
 */
namespace Solrotec.LossReserving.UI.ViewModel.VM
{
  public class TableElement
  {
    public TableElement() { } 

    public TableElement(string name) 
    {
      this.FileName = name;
      this.FullPath = string.Empty;
    }

    public TableElement(string name, string path) 
    {
      this.FileName = name;
      this.FullPath = path;
    }

        public string FullPath { get; set; }

    public string FileName { get; set; }
  }
}
