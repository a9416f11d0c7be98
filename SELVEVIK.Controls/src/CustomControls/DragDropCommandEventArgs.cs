/*
 * Carries a Telerik drag event and a command parameter, and reads the dragged payload back as a
 * requested type.
 */
using Telerik.Windows.DragDrop;

namespace SELVEVIK.Controls.CustomControls
{
    public class DragDropCommandEventArgs
    {
        public DragEventArgs DragEventArgs { get; set; }
        public object Parameter { get; set; }
        public object GetData<T>() { return (T) DragDropPayloadManager.GetDataFromObject(DragEventArgs.Data, typeof (T)); } 
    }
}
