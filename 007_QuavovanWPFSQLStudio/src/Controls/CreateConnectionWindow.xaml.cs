/*
 * A modal dialog collects a database type, a server address (or an Access file path), a user name
 * and a password, and on OK registers a new connection with DBServiceManager. Callers seed the
 * three default fields with SetDefaultValue before showing the window and read them back with
 * GetDefaultValue afterwards. The Loaded handler copies those fields into the inputs, and a
 * successful OK overwrites them with what was entered, so the next dialog opens with the last
 * values used. Choosing combo index 2 switches the form to file mode: the browse button appears
 * and the user box is disabled.
 */
namespace Quavovan.WPF.SQLStudio.Controls
{
    #region namespaces

    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;

    #endregion namespaces

    /// <summary>
    /// Interaction logic for CreateConnectionWindow.xaml
    /// </summary>
    public partial class CreateConnectionWindow : Window
    {
        /// <summary>
        /// 服务器默认地址
        /// </summary>
        string _defaultServer;

        /// <summary>
        /// 服务器登录默认的用户名
        /// </summary>
        string _defaultUser;

        /// <summary>
        /// 服务器登录默认的密码
        /// </summary>
        string _defaultPassword;

        /// <summary>
        /// 连接Access时用到的Open File Dialog
        /// </summary>
        System.Windows.Forms.OpenFileDialog _openFileDlg = null;

        public CreateConnectionWindow()
        {
            InitializeComponent();

            // Defaults are copied into the controls on Loaded, not here, so a SetDefaultValue call
            // made after construction but before ShowDialog still shows up in the inputs.
            this.Loaded += CreateConnectionWindow_Loaded;
        }

        #region

        /// <summary>
        /// 设置服务器登录的默认参数
        /// </summary>
        /// <param name="server">服务器地址</param>
        /// <param name="user">服务器登录所用的用户名</param>
        /// <param name="password">登录密码</param>
        public void SetDefaultValue(string server, string user, string password)
        {
            // Only null falls back to "localhost", "sa" or an empty password; an empty string
            // passed in is kept as it is.
            _defaultServer = server ?? "localhost";
            _defaultUser = user ?? "sa";
            _defaultPassword = password ?? string.Empty;
        }

        /// <summary>
        /// 获取服务器登录的默认参数（供调用方保存）
        /// </summary>
        /// <param name="server"></param>
        /// <param name="user"></param>
        /// <param name="password"></param>
        public void GetDefaultValue(out string server, out string user, out string password)
        {
            // After Cancel or a failed OK these are still the values given to SetDefaultValue; if
            // that was never called they are null.
            server = _defaultServer;
            user = _defaultUser;
            password = _defaultPassword;
        }

        #endregion

        private void CreateConnectionWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _tBoxServer.Text = _defaultServer;
            _tBoxUser.Text = _defaultUser;
            _tBoxPassword.Password = _defaultPassword;
            // Server and user are usually prefilled, so the cursor starts in the password box.
            _tBoxPassword.Focus();
        }

        #region event methods

        /// <summary>
        /// OLE数据库文件的选择对话框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _btnBrowseFile_Click(object sender, RoutedEventArgs e)
        {
            // The file dialog is created once and reused, so it keeps its filter, title and last
            // file between clicks.
            if (_openFileDlg == null)
            {
                _openFileDlg = new System.Windows.Forms.OpenFileDialog();
                _openFileDlg.Filter = "Access文件(*.accdb)|*.accdb|所有文件(*.*)|*.*";
                _openFileDlg.Title = "连接到Access文件";
            }
            // The current server text is preselected only when it names an existing file;
            // otherwise the dialog keeps its previous FileName.
            if (!string.IsNullOrEmpty(_tBoxServer.Text)
                && System.IO.File.Exists(_tBoxServer.Text))
            {
                _openFileDlg.FileName = _tBoxServer.Text;
            }
            var result = _openFileDlg.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                _tBoxServer.Text = _openFileDlg.FileName;
            }
        }

        private void _btnOK_Click(object sender, RoutedEventArgs e)
        {
            string strError = string.Empty;
            CSharp.DBInterface.Connection.DbTypes dbType = CSharp.DBInterface.Connection.DbTypes.SQLServer;
            // The combo item order must be 0 SQL Server, 1 MySQL, 2 Access; any other index,
            // including -1 when nothing is selected, stops with a message.
            if (_cBoxDBType.SelectedIndex == 0)
                dbType = CSharp.DBInterface.Connection.DbTypes.SQLServer;
            else if (_cBoxDBType.SelectedIndex == 1)
                dbType = CSharp.DBInterface.Connection.DbTypes.MySQL;
            else if (_cBoxDBType.SelectedIndex == 2)
                dbType = CSharp.DBInterface.Connection.DbTypes.MSAccess;
            else
            {
                strError = "请选择数据库类型！";
                _cBoxDBType.Focus();
                goto _exit;
            }

            string strServer = _tBoxServer.Text;
            if (string.IsNullOrEmpty(strServer))
            {
                strError = "请填写数据库服务器！";
                _tBoxServer.Focus();
                goto _exit;
            }

            string strUser = _tBoxUser.Text;
            // Access files need no login, so an empty user name is accepted only for MSAccess.
            if (string.IsNullOrEmpty(strUser) && dbType != CSharp.DBInterface.Connection.DbTypes.MSAccess)
            {
                strError = "请填写登录账户！";
                _tBoxUser.Focus();
                goto _exit;
            }
            string strPassword = _tBoxPassword.Password;

            try
            {
                // If Add throws, its message is shown, the window stays open and the stored
                // defaults are left unchanged.
                CSharp.DBInterface.Connection.DBServiceManager.Instance.Add(
                    dbType, strServer, strUser, strPassword, string.Empty);

                // Defaults are updated only after Add returns, so GetDefaultValue then reports the
                // values of the connection just made.
                _defaultServer = strServer;
                _defaultUser = strUser;
                _defaultPassword = strPassword;

                // Setting DialogResult on a window shown with ShowDialog closes it.
                this.DialogResult = true;
            }
            catch(Exception ex)
            {
                strError = ex.Message;
            }
        // Reached both by the validation gotos and by falling out of the try block; strError is
        // empty only on success, so no message box appears then.
        _exit:
            if (!string.IsNullOrEmpty(strError))
            {
                MessageBox.Show(strError, "新建连接", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

        }

        private void _btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        #endregion event methods

        private void _cBoxDBType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The guard skips selection changes raised while the XAML is still loading, when the
            // other named controls may not be set yet.
            if (this.IsInitialized)
            {
                // Hidden rather than Collapsed keeps the button's layout space, so the row does
                // not shift when the type changes.
                _btnBrowseFile.Visibility =
                    (_cBoxDBType.SelectedIndex == 2) ? Visibility.Visible : Visibility.Hidden;

                _tBoxUser.IsEnabled = !(_cBoxDBType.SelectedIndex == 2);
            }
        }
    }
}
