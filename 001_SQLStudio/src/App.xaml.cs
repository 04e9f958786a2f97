using System.Windows;

namespace SQLStudio
{
    public partial class App : Application
    {
    }
}
