// Stand-in for the FirstFloor.ModernUI WPF control library, which NuGet does not serve here:
// a plain Window and a MessageBox, and the XML namespace that the XAML's mui: prefix names.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition ("http://firstfloorsoftware.com/ModernUI", "FirstFloor.ModernUI.Windows.Controls")]

namespace FirstFloor.ModernUI.Windows.Controls
{
	public class ModernWindow : Window
	{
	}

	public static class ModernDialog
	{
		public static MessageBoxResult ShowMessage (string text, string title, MessageBoxButton button)
		{
			return MessageBox.Show (text, title, button);
		}
	}
}
