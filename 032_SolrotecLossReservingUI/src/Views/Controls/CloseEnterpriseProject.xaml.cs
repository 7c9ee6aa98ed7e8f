/*
 * A MEF-exported user control that shows the Windows system question icon in its QuestionIcon
 * image after loading its XAML. The NonShared policy creates a new instance for each import.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Drawing;

namespace Solrotec.LossReserving.UI.Views.Controls
{
	/// <summary>
	/// Interaction logic for CloseEnterpriseProject.xaml
	/// </summary>

	[Export("CloseEnterpriseProject", typeof(UserControl))]
	[PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
	public partial class CloseEnterpriseProject : UserControl
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public CloseEnterpriseProject()
		{
			this.InitializeComponent();

            // Int32Rect.Empty converts the whole icon, and empty size options keep its native
            // size.
            ImageSource questionIconImageSource = Imaging.CreateBitmapSourceFromHIcon(SystemIcons.Question.Handle, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

            if (QuestionIcon != null)
            {
                this.QuestionIcon.Source = questionIconImageSource;
            }
            
		}
	}
}
