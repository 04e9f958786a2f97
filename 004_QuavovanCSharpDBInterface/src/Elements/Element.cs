/*
 * Defines the common base for database objects: a name, a system flag, remarks, and links to the
 * owning service and database. Instances are made through CreateInstance, which picks the concrete
 * subclass from the element type and sets both links, since the links have no public setters.
 * Asking an element for its definition script hands the element back to its owning service, which
 * dispatches on the element type.
 */
using System;

namespace Quavovan.CSharp.DBInterface.Elements
{
    /// <summary>
    /// 数据库元素抽象基类
    /// </summary>
    public abstract class Element
    {
        /// <summary>
        /// 类型
        /// </summary>
        public abstract ElementTypes ElementType { get; }

        private bool _isSystemObject = false;
        /// <summary>
        /// 系统用户对象
        /// </summary>
        public bool IsSystemObject
        {
            get
            {
                return _isSystemObject;
            }
            set
            {
                _isSystemObject = value;
            }
        }

        private string _name = string.Empty;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        private string _remarks = string.Empty;
        /// <summary>
        /// 备注（作为共有属性实现）
        /// </summary>
        public string Remarks
        {
            get
            {
                return _remarks;
            }
            set
            {
                _remarks = value;
            }
        }

        // 所属的 DBService
        private Connection.DBService _service = null;
        /// <summary>
        /// 所属数据库服务器
        /// </summary>
        public Connection.DBService OwnerDBServer
        {
            get
            {
                return _service;
            }
        }

        // 所属的数据库
        private Database _ownerDatabase = null;
        /// <summary>
        /// 所属数据库
        /// </summary>
        public Database OwnerDatabase
        {
            get
            {
                return _ownerDatabase;
            }
        }

        /// <summary>
        /// 表示是否是数据库中的有效对象。是则为true;否则false.
        /// </summary>
        public bool IsDbElement
        {
            get
            {
                // True when the type shares any bit with the eDbElement mask; DBService uses this
                // to skip script building for elements that are not database objects.
                return ((ElementType & ElementTypes.eDbElement) != 0);
            }
        }

        /// <summary>
        /// 构造
        /// </summary>
        protected Element()
        {

        }

        /// <summary>
        /// 返回元素定义的脚本。
        /// </summary>
        /// <returns>如果此元素不属于数据库中的有效对象则返回空字符串;否则返回此元素的定义脚本。</returns>
        public virtual string GetDefinetionScript()
        {
            // An element created without a service has nowhere to ask, so it gives an empty
            // script.
            if (OwnerDBServer == null)
                return string.Empty;

            return OwnerDBServer.GetDefinitionScript(this);
        }

        /// <summary>
        /// 返回Name属性的值
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// 元素类型构造器
        /// </summary>
        /// <param name="eType">要创建的元素类型</param>
        /// <param name="service">元素所属的数据库连接服务</param>
        /// <param name="db">元素所属的数据库。如果指定值为eDatabase,则忽略此参数</param>
        /// <returns>始终返回新对像</returns>
        public static Element CreateInstance(ElementTypes eType, Connection.DBService service, Database db)
        {
            // 数据库对象
            Element element = null;

            // Each supported type maps to one subclass. Any other value, including a combination
            // of flags, matches no case and throws.
            switch (eType)
            {
                case ElementTypes.eDatabase:
                    element = new Database();
                    break;
                case ElementTypes.eTable:
                    element = new Table();
                    break;
                case ElementTypes.eView:
                    element = new View();
                    break;
                case ElementTypes.eProc:
                    element = new Proc();
                    break;
                case ElementTypes.eFunction:
                    element = new Function();
                    break;
                default:
                    throw new Exception("unknow DBElementType: " + eType);
            }
            if (element != null)
            {
                // The private fields of the new instance can be set here because the factory
                // belongs to the same class. The database is stored for every type, eDatabase
                // included.
                element._service = service;
                element._ownerDatabase = db;
            }
            return element;
        }
    }
}
