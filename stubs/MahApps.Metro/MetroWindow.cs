/*
 * Stand-in for MahApps.Metro's MetroWindow, which no package registry here serves: a plain WPF
 * Window under MahApps' type name, with its XAML namespace mapped so a MetroWindow root resolves.
 */
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }
}
