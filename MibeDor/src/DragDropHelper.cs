/*
 * Drags a snapshot of a control around a form and highlights whichever drop target lies under it.
 * The caller first calls one of the public Initialize overloads, then calls StartDragging.
 * StartDragging paints the control into a picture box, hooks the form's MouseMove and
 * MouseCaptureChanged events, and takes mouse capture for the form. On each mouse move,
 * GiveFeedback moves the image and picks a target in one of two ways: from the fixed target array,
 * using a screen-space overlap test and the optional OnCanDropOnControl filter, or through
 * OnCanDropAtRect when there is no array. When the form loses capture, for example through
 * StopDragging, DragComplete unhooks the events and raises OnDragDropComplete.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MibeDor
{
    public class DragDropHelper : IDragDropHelper
    {
        private Form _form;
        private Control _controlDragging;
        private PictureBox _pictureBoxDragImage;
        private Control _controlBelow;
        private bool _boolControlBelowHighlighted;
        private Color _colorHighlight;
        private Control[] _arrayControlDropTargets;
        /// <summary>
        /// Holds the cursor's offset from the dragged control's top-left corner at the moment the
        /// drag starts, so the grab point stays under the cursor. For example, a control at screen
        /// (100,50) grabbed with the cursor at (110,58) gives an offset of (10,8); a later cursor
        /// position of (300,200) in form coordinates then places the image at (290,192).
        /// </summary>
        private Size _sizeOffset = new Size(0, 0);
        public bool Dragging { get; private set; }
        public event CanDropOnControl OnCanDropOnControl;
        public event CanDropAtRect OnCanDropAtRect;
        public int BorderThickness { get; set; }
        public event EventHandler OnDragDropComplete;

        public DragDropHelper()
        {
            Dragging = false;
            BorderThickness = 3;
        }

        /// <summary>
        /// All three references must be set before a drag can start, which means the public
        /// Initialize must already have run.
        /// </summary>
        private bool Initialized()
        {
            return _form != null && _controlDragging != null && _pictureBoxDragImage != null;
        }

        /// <summary>
        /// Records the control to drag and puts the hidden picture box back on the form.
        /// StartDragging calls this before checking Dragging, so this must have a picture box,
        /// which the public Initialize supplies.
        /// </summary>
        private void Initialize(Control controlDragging)
        {
            _controlDragging = controlDragging;
            _pictureBoxDragImage.Visible = false;
            _pictureBoxDragImage.Parent = _form;
        }

        /// <summary>
        /// Any loss of capture ends the drag. This includes the ReleaseCapture call made by
        /// StopDragging.
        /// </summary>
        private void Form_MouseCaptureChanged(object sender, EventArgs e)
        {
            DragComplete();
        }

        private void Form_MouseMove(object sender, MouseEventArgs e)
        {
            if (Dragging)
            {
                GiveFeedback();
            }
        }

        /// <summary>
        /// The Dragging guard makes a second capture change do nothing. The event is raised with a
        /// null sender and null arguments. _controlBelow is not cleared here, so handlers can still
        /// read the final target through ControlDroppingOn.
        /// </summary>
        private void DragComplete()
        {
            if (Dragging)
            {
                UnHighlightControlBelow();
                _pictureBoxDragImage.Visible = false;
                _form.MouseMove -= Form_MouseMove;
                _form.MouseCaptureChanged -= Form_MouseCaptureChanged;
                Dragging = false;
                if (OnDragDropComplete != null)
                {
                    OnDragDropComplete(null, null);
                }
            }
        }

        /// <summary>
        /// Draws the frame straight onto the parent's surface, so the next repaint of the parent
        /// erases it. The rectangle is grown by BorderThickness and shifted back by half of it. For
        /// example, with a thickness of 3, bounds (10,10,50,20) become (8,8,53,23).
        /// </summary>
        private void HighlightControlBelow()
        {
            if (_controlBelow != null)
            {
                Graphics g = _controlBelow.Parent.CreateGraphics();
                Rectangle rect = _controlBelow.Bounds;
                rect.Width += BorderThickness;
                rect.Height += BorderThickness;
                rect.Location = new Point(rect.Location.X - (BorderThickness + 1) / 2, rect.Location.Y - (BorderThickness + 1) / 2);
                Pen p = new Pen(_colorHighlight, BorderThickness);
                g.DrawRectangle(p, rect);
                p.Dispose();
                g.Dispose();
                _boolControlBelowHighlighted = true;
            }
        }

        /// <summary>
        /// Erases the frame by making the parent repaint itself. It runs only if a frame was
        /// actually drawn.
        /// </summary>
        private void UnHighlightControlBelow()
        {
            if (_boolControlBelowHighlighted && _controlBelow != null)
            {
                _controlBelow.Parent.Refresh();
                _boolControlBelowHighlighted = false;
            }
        }

        /// <summary>
        /// When the target is the same as before, the frame is redrawn on every mouse move, because
        /// a repaint may have wiped it. When the target differs, the old frame is erased before the
        /// new target is recorded and drawn.
        /// </summary>
        private void HighlightControl(Control controlDropTarget)
        {
            if (_controlBelow == controlDropTarget)
            {
                HighlightControlBelow();
            }
            else
            {
                if (_boolControlBelowHighlighted)
                {
                    UnHighlightControlBelow();
                }
                _controlBelow = controlDropTarget;
                HighlightControlBelow();
            }
        }

        private bool ControlsOverlap(Control control1, Control control2)
        {
            bool bOverlap = false;
            Rectangle rectControl2 = new Rectangle(control2.Location, control2.Size);
            if (control2.Parent != null)
            {
                bOverlap = ControlOverlapRectangle(control1, control2.Parent.RectangleToScreen(rectControl2));
            }
            return bOverlap;
        }

        /// <summary>
        /// Compares control1's bounds, converted to screen coordinates through its parent, with a
        /// rectangle that is already in screen coordinates. A control with no parent never counts
        /// as overlapping.
        /// </summary>
        private bool ControlOverlapRectangle(Control control1, Rectangle rectControl2)
        {
            bool bOverlap = false;
            Rectangle rectControl1 = new Rectangle(control1.Location, control1.Size);
            if (control1.Parent != null)
            {
                bOverlap = RectanglesOverlap(control1.Parent.RectangleToScreen(rectControl1), rectControl2);
            }
            return bOverlap;
        }

        private bool RectanglesOverlap(Rectangle rect1, Rectangle rect2)
        {
            bool bOverlap = false;
            if (rect1.IntersectsWith(rect2) || rect2.IntersectsWith(rect1))
            {
                bOverlap = true;
            }
            return bOverlap;
        }

        /// <summary>
        /// The picture box is hidden and parented to the form so that it can float over the form's
        /// other controls. A null or empty target array switches GiveFeedback to asking
        /// OnCanDropAtRect for a target instead.
        /// </summary>
        public void Initialize(Form form, PictureBox pictureBoxDragImage,
                 Color colorHighlight, Control[] arrayControlDropTargets)
        {
            _form = form;
            _pictureBoxDragImage = pictureBoxDragImage;
            _pictureBoxDragImage.Visible = false;
            _pictureBoxDragImage.Parent = _form;
            _colorHighlight = colorHighlight;
            _arrayControlDropTargets = arrayControlDropTargets;
        }

        /// <summary>
        /// Creates a new picture box for the drag image.
        /// </summary>
        public void Initialize(Form form, Color colorHighlight, Control[] arrayControlDropTargets)
        {
            Initialize(form, new PictureBox(), colorHighlight, arrayControlDropTargets);
        }

        /// <summary>
        /// The call is ignored while a drag is already running. Dragging is set last, after the
        /// snapshot is taken, the events are hooked and capture is taken.
        /// </summary>
        public void StartDragging(Control controlDragging)
        {
            Initialize(controlDragging);
            if (!Dragging && Initialized())
            {
                Point ptControlOnScreen = _controlDragging.Parent.PointToScreen(_controlDragging.Location);
                Point ptCursorPosition = Cursor.Position;
                _sizeOffset.Width = ptCursorPosition.X - ptControlOnScreen.X;
                _sizeOffset.Height = ptCursorPosition.Y - ptControlOnScreen.Y;
                _pictureBoxDragImage.Visible = true;
                // Bringing the image to the front keeps it drawn above the form's other controls
                // while it moves.
                _pictureBoxDragImage.BringToFront();
                Bitmap bitmap = new Bitmap(_controlDragging.Width, _controlDragging.Height);
                _controlDragging.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
                _pictureBoxDragImage.Size = new Size(_controlDragging.Width, _controlDragging.Height);
                _pictureBoxDragImage.Image = bitmap;
                _form.MouseMove += Form_MouseMove;
                _form.MouseCaptureChanged += Form_MouseCaptureChanged;
                Win32API.SetCapture(_form.Handle);
                Dragging = true;
            }
        }

        /// <summary>
        /// Runs on every MouseMove while dragging. It moves the image and then picks at most one
        /// drop target for it.
        /// </summary>
        public void GiveFeedback()
        {
            if (Dragging)
            {
                Point ptControlLocation = _form.PointToClient(Cursor.Position);
                _pictureBoxDragImage.Location = new Point(ptControlLocation.X - _sizeOffset.Width, ptControlLocation.Y - _sizeOffset.Height);
                Rectangle rect1 = new Rectangle(_pictureBoxDragImage.Location, _pictureBoxDragImage.Size);
                Control controlDropTarget = null;
                // The image rectangle is converted to screen coordinates before being handed to
                // OnCanDropAtRect, so the handler receives screen coordinates.
                if (_arrayControlDropTargets == null || _arrayControlDropTargets.Length == 0)
                {
                    if (OnCanDropAtRect != null)
                    {
                        if (_pictureBoxDragImage.Parent != null)
                        {
                            controlDropTarget = OnCanDropAtRect(_pictureBoxDragImage.Parent.RectangleToScreen(rect1));
                        }
                    }
                }
                else
                {
                    foreach (Control controlTarget in _arrayControlDropTargets)
                    {
                        if (_pictureBoxDragImage.Parent != null && ControlOverlapRectangle(controlTarget, _pictureBoxDragImage.Parent.RectangleToScreen(rect1)))
                        {
                            if (OnCanDropOnControl != null)
                            {
                                if (OnCanDropOnControl(controlTarget))
                                {
                                    controlDropTarget = controlTarget;
                                }
                            }
                            else
                            {
                                controlDropTarget = controlTarget;
                            }
                        }
                        // The first target in array order that overlaps the image and passes the
                        // filter wins. Later targets are not checked.
                        if (controlDropTarget != null)
                        {
                            break;
                        }
                    }
                }
                if (controlDropTarget != null)
                {
                    HighlightControl(controlDropTarget);
                }
                else
                {
                    // When no target qualifies, the frame is erased and _controlBelow is reset to
                    // null.
                    UnHighlightControlBelow();
                    _controlBelow = controlDropTarget;
                }
            }
        }

        public Control ControlDragging => _controlDragging;

        public Control ControlDroppingOn => _controlBelow;

        /// <summary>
        /// Only releases capture. The drag itself is finished by the resulting MouseCaptureChanged,
        /// which calls DragComplete.
        /// </summary>
        public void StopDragging()
        {
            Win32API.ReleaseCapture();
        }
    }
}
