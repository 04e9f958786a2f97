/*
 * Shows every open database connection as a tree: a connection node holds its databases, with
 * system databases grouped under a folder, and each database holds table, view, procedure and
 * function folders that are filled only on first expansion. It listens to DBServiceManager add and
 * close events to add or remove connection nodes, and registers with MessageCenter so
 * "global.openconnectiondlg" opens the connection dialog. Double-clicking an object, or using the
 * shared context menu, sends its name or definition script to the query editor through
 * MessageCenter. A node's Tag carries its role: a DBService for connection roots, an Element for
 * objects, an ElementTypes value for a folder not yet loaded, and null otherwise.
 */
namespace Quavovan.WPF.SQLStudio.Controls
{
    #region namespaces

    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Quavovan.CSharp.DBInterface.Connection;
    using System.Windows.Media.Imaging;
    using Quavovan.CSharp.Common;

    #endregion namespaces

    /// <summary>
    /// Interaction logic for DBTreeControl.xaml
    /// </summary>
    public partial class DBTreeControl : UserControl
    {
        /// <summary>
        /// Treeview控件中各级节点的图标列表。注意：顺序不可变化
        /// </summary>
        string[] _imageList = new string[]
        {
            "../Images/DBElement/conn.ico",
            "../Images/DBElement/database.ico",
            "../Images/DBElement/floder.ico",
            "../Images/DBElement/table.ico",
            "../Images/DBElement/view.ico",
            "../Images/DBElement/proc.ico",
            "../Images/DBElement/func.ico"
        };

        /// <summary>
        /// Values remembered between openings of the connection dialog; they start null, so the
        /// dialog's own fallbacks apply the first time.
        /// </summary>
        string _defaultServer;
        string _defaultUser;
        string _defaultPassword;

        /// <summary>
        /// Cache of context menus built lazily by GetContextMenu; only the eDbElement
        /// key is ever stored, so every object type shares one menu instance.
        /// </summary>
        Dictionary<Quavovan.CSharp.DBInterface.Elements.ElementTypes, ContextMenu> _dicTypeToContextMenu = null;

        #region Constructors

        public DBTreeControl()
        {
            InitializeComponent();
        }

        #endregion Constructors

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching the handler makes the subscriptions below happen only once, even if the
            // control is loaded again, so events are not handled twice.
            this.Loaded -= UserControl_Loaded;

            DBServiceManager.Instance.DBServiceAdded
                += Instance_DBServiceAdded;
            DBServiceManager.Instance.DBServiceClosed
                += Instance_DBServiceClosed;

            // The method is given by name as a string, so it must keep matching OpenConnectionDlg
            // below.
            Quavovan.CSharp.Common.MessageCenter.Instance.Register(
                "global.openconnectiondlg", this, "OpenConnectionDlg");

            _btnConnNew.Click += _btnConnNew_Click;
            _btnConnClose.Click += _btnConnClose_Click;
            _btnRefresh.Click += _btnRefresh_Click;
        }

        private void _btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            this.RefreshAll();
        }

        /// <summary>
        /// 只关闭当前节点对应的数据库连接
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _btnConnClose_Click(object sender, RoutedEventArgs e)
        {
            // Top-level items have the TreeView, not a TreeViewItem, as Parent, so the loop climbs
            // to the connection root and closing works whichever node inside that connection is
            // selected.
            TreeViewItem item = this._treeViewMain.SelectedItem as TreeViewItem;
            while (item != null && item.Parent is TreeViewItem)
            {
                item = (item.Parent as TreeViewItem);
            }

            if (item != null && item.Tag is DBService)
            {
                // The button stays disabled while the confirmation box is open and is re-enabled
                // whatever the answer.
                _btnConnClose.IsEnabled = false;

                DBService service = (DBService)item.Tag;
                MessageBoxResult dlgResult = MessageBox.Show(
                    "将关闭以下数据库连接：\n\n\t" + service.ToString()
                    + "\n\n确认执行吗？",
                    "关闭连接",
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Exclamation);
                if (dlgResult == MessageBoxResult.OK)
                {
                    // The node is not removed here; removal is left to Instance_DBServiceClosed.
                    DBServiceManager.Instance.Close(service);
                }
                _btnConnClose.IsEnabled = true;
            }
        }

        #region ToolBar

        private void _btnConnNew_Click(object sender, RoutedEventArgs e)
        {
            OpenConnectionDlg();
        }

        /// <summary>
        /// 打开新建连接界面（同时也开启了新连接）
        /// </summary>
        public void OpenConnectionDlg()
        {
            // The new connection is not added to the tree here; that is left to
            // Instance_DBServiceAdded when the dialog's Add succeeds.
            CreateConnectionWindow dlg = new CreateConnectionWindow();
            dlg.SetDefaultValue(_defaultServer, _defaultUser, _defaultPassword);
            dlg.ShowDialog();
            // The values are read back even after Cancel; in that case they are the ones passed
            // in, with nulls already replaced by the dialog's fallbacks.
            dlg.GetDefaultValue(out _defaultServer, out _defaultUser, out _defaultPassword);
        }

        #endregion ToolBar

        #region private methods

        /// <summary>
        /// 重读所有数据库对象
        /// </summary>
        public void RefreshAll()
        {
            // The tree is rebuilt from scratch, so expanded state is lost and the object folders
            // load lazily again.
            _treeViewMain.Items.Clear();
            DBService[] arrServices = DBServiceManager.Instance.GetAllDBService();
            foreach (DBService service in arrServices)
            {
                AddDbService(service);
            }
        }

        #region create item

        /// <summary>
        /// 添加指定的数据库服务对象至数据库浏览列表中
        /// </summary>
        /// <param name="service">数据库服务对象（一个连接）</param>
        public void AddDbService(DBService service)
        {
            if (service == null) return;

            try
            {
                // The connection root is tagged with its service so the close button and
                // Instance_DBServiceClosed can find it; image index 0 is the connection icon.
                TreeViewItem itemConn = CreateTreeViewItem(service.ToString(), 0, service);

                //系统数据库节点
                TreeViewItem itemSysDB = CreateTreeViewItem("系统数据库");
                // The system-database folder is inserted first, at index 0, and the empty check
                // after the loop relies on that position.
                itemConn.Items.Add(itemSysDB);

                // A null parent with eDatabase asks the service for its list of databases.
                List<CSharp.DBInterface.Elements.Element> listElement =
                    service.GetDBElements(
                        null, CSharp.DBInterface.Elements.ElementTypes.eDatabase);
                foreach (CSharp.DBInterface.Elements.Element ele in listElement)
                {
                    TreeViewItem item = CreateTreeViewItem(ele);

                    if (ele.IsSystemObject)
                    {
                        itemSysDB.Items.Add(item);
                    }
                    else
                    {
                        itemConn.Items.Add(item);
                    }
                }
                // The system folder is dropped when empty; for example, a server with only user
                // databases gets a connection node that lists those databases directly.
                if (((TreeViewItem)itemConn.Items[0]).Items.Count == 0)
                    itemConn.Items.RemoveAt(0);

                _treeViewMain.Items.Add(itemConn);
            }
            catch (Exception e)
            {
                // On any exception the full exception text is shown and the connection node is not
                // added.
                MessageBox.Show(e.ToString());
            }
        }

        /// <summary>
        /// 依指定的数据库元素创建对应的节点
        /// </summary>
        /// <param name="element">数据库元素对象</param>
        /// <returns>数据库元素对应的节点</returns>
        /// <exception cref="ArgumentNullException"/>
        private TreeViewItem CreateTreeViewItem(CSharp.DBInterface.Elements.Element element)
        {
            if (element == null) throw new ArgumentNullException();

            string imagePath = string.Empty;
            // Each element type maps to its fixed slot in _imageList; any other type uses the
            // folder icon at index 2.
            switch (element.ElementType)
            {
                case CSharp.DBInterface.Elements.ElementTypes.eDatabase:
                    imagePath = _imageList[1];
                    break;
                case CSharp.DBInterface.Elements.ElementTypes.eTable:
                    imagePath = _imageList[3];
                    break;
                case CSharp.DBInterface.Elements.ElementTypes.eView:
                    imagePath = _imageList[4];
                    break;
                case CSharp.DBInterface.Elements.ElementTypes.eProc:
                    imagePath = _imageList[5];
                    break;
                case CSharp.DBInterface.Elements.ElementTypes.eFunction:
                    imagePath = _imageList[6];
                    break;
                default:
                    imagePath = _imageList[2];
                    break;
            }
            StackPanel itemPanel = new StackPanel();
            itemPanel.Orientation = Orientation.Horizontal;

            Image iconImg = new Image {
                Width = 16,
                Height = 16,
                Source = new BitmapImage(new Uri(imagePath, UriKind.Relative))
            };
            itemPanel.Children.Add(iconImg);

            TextBlock txtBlk = new TextBlock();
            txtBlk.Text = element.Name;
            itemPanel.Children.Add(txtBlk);

            TreeViewItem item = new TreeViewItem();
            item.Header = itemPanel;
            // The element in Tag is what double-click, folder expansion and the context menu read
            // back later.
            item.Tag = element;

            // Each folder is tagged with its element type and gets a system subfolder at index 0;
            // that child also makes the expander arrow appear before anything has loaded.
            if (element.ElementType == CSharp.DBInterface.Elements.ElementTypes.eDatabase)
            {
                TreeViewItem itemTable = CreateTreeViewItem("表", 2
                    , CSharp.DBInterface.Elements.ElementTypes.eTable);
                itemTable.Expanded += temp_Expanded;
                itemTable.Items.Add(CreateTreeViewItem("系统表"));
                item.Items.Add(itemTable);

                TreeViewItem itemView = CreateTreeViewItem("视图", 2
                    , CSharp.DBInterface.Elements.ElementTypes.eView);
                itemView.Expanded += temp_Expanded;
                itemView.Items.Add(CreateTreeViewItem("系统视图"));
                item.Items.Add(itemView);

                TreeViewItem itemProc = CreateTreeViewItem("存储过程", 2
                    , CSharp.DBInterface.Elements.ElementTypes.eProc);
                itemProc.Expanded += temp_Expanded;
                itemProc.Items.Add(CreateTreeViewItem("系统存储过程"));
                item.Items.Add(itemProc);

                TreeViewItem itemFunc = CreateTreeViewItem("函数", 2
                    , CSharp.DBInterface.Elements.ElementTypes.eFunction);
                itemFunc.Expanded += temp_Expanded;
                itemFunc.Items.Add(CreateTreeViewItem("系统函数"));
                item.Items.Add(itemFunc);
            }
            else
            {
                // Only non-database elements react to double-click; database nodes just expand.
                item.MouseDoubleClick += item_MouseDoubleClick;
            }

            return item;
        }

        /// <summary>
        /// 创建辅助的树节点
        /// </summary>
        /// <param name="title">显示的内容</param>
        /// <param name="iImageIndex">图标索引</param>
        /// <param name="tag">值</param>
        /// <returns>指定的树节点</returns>
        /// <exception cref="ArgumentOutOfRangeException"/>
        private TreeViewItem CreateTreeViewItem(
            string title, int iImageIndex = 2, object tag = null)
        {
            // Valid indexes are 0 to 6, the seven icons in _imageList.
            if (iImageIndex < 0 || iImageIndex >= _imageList.Length)
                throw new ArgumentOutOfRangeException();

            StackPanel itemPanel = new StackPanel();
            itemPanel.Orientation = Orientation.Horizontal;

            Image iconImg = new Image {
                Width = 16,
                Height = 16,
                Source = new BitmapImage(
                                new Uri(_imageList[iImageIndex], UriKind.Relative))
            };
            itemPanel.Children.Add(iconImg);

            TextBlock txtBlk = new TextBlock();
            txtBlk.Text = (title == null ? string.Empty : title);
            itemPanel.Children.Add(txtBlk);

            TreeViewItem item = new TreeViewItem();
            item.Header = itemPanel;
            item.Tag = tag;

            return item;
        }

        protected ContextMenu GetContextMenu(CSharp.DBInterface.Elements.ElementTypes dType)
        {
            if (_dicTypeToContextMenu == null)
                _dicTypeToContextMenu = new
                    Dictionary<CSharp.DBInterface.Elements.ElementTypes, ContextMenu>();

            // Once a menu has been built, the cached one is returned before the type test below
            // runs.
            if (_dicTypeToContextMenu.ContainsKey(CSharp.DBInterface.Elements.ElementTypes.eDbElement))
                return _dicTypeToContextMenu[CSharp.DBInterface.Elements.ElementTypes.eDbElement];

            // ElementTypes is treated as bit flags: a type sharing no bit with
            // eDbElement gets no menu.
            if (0 == ((int)dType
                & (int)CSharp.DBInterface.Elements.ElementTypes.eDbElement))
            {
                return null;
            }

            ContextMenu menu = new ContextMenu();
            MenuItem itemP, itemT, itemN;
            itemP = new MenuItem { Header = "生成脚本" };
            // The Tag numbers select the action in contextMenuItem_Click: 11 inserts into the
            // current query, 12 into a new one.
            itemT = new MenuItem { Header = "到当前查询", Tag = 11 };
            itemT.Click += contextMenuItem_Click;
            itemN = new MenuItem { Header = "到新建查询", Tag = 12 };
            itemN.Click += contextMenuItem_Click;

            itemP.Items.Add(itemT);
            itemP.Items.Add(itemN);
            menu.Items.Add(itemP);

            _dicTypeToContextMenu[CSharp.DBInterface.Elements.ElementTypes.eDbElement] = menu;
            return menu;
        }


        #endregion create item

        #endregion private methods

        #region event methods

        private void Instance_DBServiceAdded(object sender, DBServiceEventArgs e)
        {
            // A null service is ignored by AddDbService.
            AddDbService(e.Service);
        }

        private void Instance_DBServiceClosed(object sender, DBServiceEventArgs e)
        {
            // Only top-level items are searched, since connection nodes are always roots, and the
            // service is matched by reference.
            TreeViewItem itemFind = null;
            foreach (TreeViewItem item in _treeViewMain.Items)
            {
                if (item.Tag == e.Service)
                {
                    itemFind = item;
                    break;
                }
            }
            if (itemFind != null)
            {
                _treeViewMain.Items.Remove(itemFind);
                // Clearing Tag stops the detached node from keeping a reference to the closed
                // service.
                itemFind.Tag = null;
            }
        }

        /// <summary>
        /// 展开(某类型的)元素
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void temp_Expanded(object sender, RoutedEventArgs e)
        {
            // Expanded bubbles, so expanding a system subfolder also arrives here with that
            // subfolder as Source; its null Tag makes the test below fail.
            e.Handled = true;
            TreeViewItem itemClosed = e.Source as TreeViewItem;

            // A folder's Tag is still an ElementTypes only until its first expansion; clearing it
            // below makes later expansions load nothing.
            if (itemClosed != null && itemClosed.Tag is CSharp.DBInterface.Elements.ElementTypes
                && itemClosed.Parent is TreeViewItem)
            {
                CSharp.DBInterface.Elements.ElementTypes type
                    = (CSharp.DBInterface.Elements.ElementTypes)itemClosed.Tag;
                TreeViewItem itemPrnt = (TreeViewItem)itemClosed.Parent;
                // The folder's parent is always a database node, whose Tag holds the element used
                // to query its owning server.
                CSharp.DBInterface.Elements.Database db = itemPrnt.Tag as CSharp.DBInterface.Elements.Database;

                // Every object in the folder gets the same shared menu instance.
                ContextMenu menu = GetContextMenu(type);

                List<CSharp.DBInterface.Elements.Element> listElement =
                    db.OwnerDBServer.GetDBElements(db, type);

                foreach (CSharp.DBInterface.Elements.Element ele in listElement)
                {
                    TreeViewItem item = CreateTreeViewItem(ele);
                    item.ContextMenu = menu;

                    if (ele.IsSystemObject)
                    {
                        // System objects go into the subfolder, which is at index 0 until it is
                        // removed below.
                        TreeViewItem itemSys = (TreeViewItem)itemClosed.Items[0];
                        itemSys.Items.Add(item);
                    }
                    else
                    {
                        itemClosed.Items.Add(item);
                    }
                }
                itemClosed.Tag = null;

                // An empty system subfolder is removed; for example, a database with no system
                // views ends up with a view folder holding only user views.
                if (((TreeViewItem)itemClosed.Items[0]).Items.Count == 0)
                    itemClosed.Items.RemoveAt(0);
            }
        }

        private void item_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            TreeViewItem itemDblClk = e.Source as TreeViewItem;
            if (itemDblClk != null && itemDblClk.Tag is CSharp.DBInterface.Elements.Element)
            {
                //连接数据库
                CSharp.DBInterface.Elements.Element database = null;
                // Climbs ancestors until a database node is found, so its connection can be
                // selected before the name is sent.
                TreeViewItem itemPrnt = itemDblClk.Parent as TreeViewItem;
                while (itemPrnt != null)
                {
                    if (itemPrnt.Tag is CSharp.DBInterface.Elements.Element
                        && ((CSharp.DBInterface.Elements.Element)itemPrnt.Tag).ElementType
                            == CSharp.DBInterface.Elements.ElementTypes.eDatabase)
                    {
                        database = (CSharp.DBInterface.Elements.Element)itemPrnt.Tag;
                        break;
                    }
                    itemPrnt = itemPrnt.Parent as TreeViewItem;
                }
                if (database != null)
                {
                    CSharp.DBInterface.Elements.Element ele = (CSharp.DBInterface.Elements.Element)itemDblClk.Tag;
                    // The connection is switched first so the object name then arrives in an
                    // editor bound to the right server and database.
                    Quavovan.CSharp.Common.MessageCenter.Instance.Invoke(
                        "global.setconnection", database.OwnerDBServer, database.Name);
                    Quavovan.CSharp.Common.MessageCenter.Instance.Invoke(
                        "global.textcommand", ele.Name);
                }
            }
        }

        void contextMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuSrc = e.OriginalSource as MenuItem;
            if (menuSrc == null || !(menuSrc.Tag is int)) return;

            // The menu is shared, so the target object is the tree item it was opened on; a
            // right-click does not select that item.
            ContextMenu menu = ((MenuItem)menuSrc.Parent).Parent as ContextMenu;
            TreeViewItem itemTv = (menu == null ? null : menu.PlacementTarget) as TreeViewItem;
            if (itemTv == null) return;

            CSharp.DBInterface.Elements.Element ele = itemTv.Tag as CSharp.DBInterface.Elements.Element;
            if (ele == null) return;

            // Both actions fetch the definition script; 12 first opens a new document named after
            // the object, so the script text arrives after that document is created.
            int iMenuIndex = (int)menuSrc.Tag;
            switch (iMenuIndex)
            {
                case 11:
                case 12:
                    string code = ele.GetDefinetionScript();
                    // An empty or null script is ignored and no document is opened.
                    if (!string.IsNullOrEmpty(code))
                    {
                        if (iMenuIndex == 12)
                        {
                            Quavovan.CSharp.Common.MessageCenter.Instance.Invoke(
                                "global.newdocument", ele.Name + "脚本.sql");
                        }
                        Quavovan.CSharp.Common.MessageCenter.Instance.Invoke(
                            "global.textcommand", code);
                    }
                    break;
            }
        }

        #endregion event methods

    }
}
