/*
 * Declares a delegate type taking any number of object arguments.
 */
namespace Quavovan.CSharp.Common
{
    public delegate void globalMessageHander(params object[] args);

}
