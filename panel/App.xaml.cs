/*
 * Start of the panel configurator: the application opens MainWindow (StartupUri in App.xaml).
 */
using System.Windows;

namespace Mutant
{
    public partial class App : Application
    {
    }
}
