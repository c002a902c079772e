using System.Windows;

namespace OzViewerExample
{
    public partial class App : Application
    {
    }
}
