/*
 * Dockable pane that, once initialized, fills itself with a new DBTreeControl and sets its title.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Quavovan.WPF.SQLStudio.Controls;
using AvalonDock;


namespace Quavovan.WPF.SQLStudio.Pages
{
    public class PageOfDBTree : DockableContent
    {
        public PageOfDBTree()
            : base()
        {
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            this.Content = new DBTreeControl();
            Title = "资源管理器";
        }


    }
}
