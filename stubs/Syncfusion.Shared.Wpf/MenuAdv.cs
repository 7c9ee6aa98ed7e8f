// Stand-in for Syncfusion's MenuAdv and MenuItemAdv (Syncfusion.Windows.Shared, not served): a
// menu and its items as WPF's Menu and MenuItem (header, command and parameter).
using System.Windows.Controls;

namespace Syncfusion.Windows.Shared
{
    public class MenuAdv : Menu
    {
    }

    public class MenuItemAdv : MenuItem
    {
    }
}
