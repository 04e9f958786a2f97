/*
 * Declares the handler type for content-change notifications.
 */
using ICSharpCode.TextEditor.Document;

namespace Quavovan.CSharp.SQLStudio
{
    internal delegate void dContentChanged(object sender, ContentChangedEventArgs e);
}
