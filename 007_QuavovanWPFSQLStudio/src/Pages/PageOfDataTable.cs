using System.Data;
using System.Windows.Controls;
using System.Windows.Data;
using AvalonDock;

namespace Quavovan.WPF.SQLStudio.Pages
{
    /// <summary>
    /// 结果集：一个命令返回的每个表一个表格
    /// </summary>
    public class PageOfDataTable : DockableContent
    {
        private StackPanel _tables = new StackPanel();

        public PageOfDataTable()
        {
            Content = new ScrollViewer { Content = _tables, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        /// <summary>
        /// Shows every table of the set; the grids keep the tables, so the caller may empty the
        /// set afterwards.
        /// </summary>
        public void ShowDataSet(DataSet dataSet, string command)
        {
            _tables.Children.Clear();
            ToolTip = command;
            foreach (DataTable table in dataSet.Tables)
            {
                DataGrid grid = new DataGrid { IsReadOnly = true, ItemsSource = table.DefaultView };
                // Bracketed paths keep column names such as "count(*)" bindable.
                grid.AutoGeneratingColumn += (s, e) =>
                {
                    DataGridBoundColumn column = e.Column as DataGridBoundColumn;
                    if (column != null) column.Binding = new Binding("[" + e.PropertyName + "]");
                };
                _tables.Children.Add(grid);
            }
        }

        /// <summary>
        /// Takes the page out of its pane; with releaseData its tables are let go as well.
        /// </summary>
        public bool Close(bool releaseData)
        {
            if (releaseData)
                _tables.Children.Clear();
            return Close();
        }
    }
}
