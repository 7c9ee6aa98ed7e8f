/*
 * Holds a directory path as a string dependency property that defaults to empty and asks for a
 * re-render whenever it changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Views
{
	/// <summary>
	/// Control that holds a directory path.
	/// </summary>
	public class DirectoryDialog : UserControl
	{
		public DirectoryDialog()
		{
		}

		public static readonly DependencyProperty DirectoryPathProperty = DependencyProperty.Register(nameof(DirectoryPath), typeof(string), typeof(DirectoryDialog), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

		public string DirectoryPath
		{
			// A null stored value reads back as an empty string, so callers never get null.
			get => (string)GetValue(DirectoryPathProperty) ?? string.Empty;
			set => SetValue(DirectoryPathProperty, value);
		}
	}
}
