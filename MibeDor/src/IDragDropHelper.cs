using System;
using System.Drawing;
using System.Windows.Forms;

namespace MibeDor
{
    /// <summary>
    /// Asked for each drop target that the drag image overlaps; true accepts it.
    /// </summary>
    public delegate bool CanDropOnControl(Control target);

    /// <summary>
    /// Asked, when no drop targets were given, for the target under the drag image's screen
    /// rectangle; null means none.
    /// </summary>
    public delegate Control CanDropAtRect(Rectangle screenRect);

    /// <summary>
    /// Public surface of DragDropHelper.
    /// </summary>
    public interface IDragDropHelper
    {
        bool Dragging { get; }
        int BorderThickness { get; set; }
        event CanDropOnControl OnCanDropOnControl;
        event CanDropAtRect OnCanDropAtRect;
        event EventHandler OnDragDropComplete;

        void Initialize(Form form, PictureBox pictureBoxDragImage, Color colorHighlight, Control[] arrayControlDropTargets);
        void Initialize(Form form, Color colorHighlight, Control[] arrayControlDropTargets);
        void StartDragging(Control controlDragging);
        void GiveFeedback();
        void StopDragging();
        Control ControlDragging { get; }
        Control ControlDroppingOn { get; }
    }
}
