using static BelriZa.Core.Model.Devices.Searcher;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelriZa.Core.View.Constructor
{
    /// <summary>
    /// Элемент библиотеки конструктора: источник перетаскивания модуля или блока питания
    /// </summary>
    public partial class VLibItem : UserControl
    {
        public ModulTypes type;
        private VConstructor owner;
        private Point draggedPoint;

        public VLibItem(VConstructor _owner, ModulTypes _type, string header)
        {
            InitializeComponent();
            owner = _owner;
            type = _type;
            tbl.Text = header;
            tbl.Foreground = colors.Canvas_Foreground;
            brdBody.Background = colors.Block_Background;
            brdBody.BorderBrush = colors.Block_Border;
        }

        public bool IsPower
        {
            // This relies on POWER1 to POWER6 being contiguous in the enum.
            get { return type >= ModulTypes.POWER1 && type <= ModulTypes.POWER6; }
        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left) draggedPoint = e.GetPosition(this);
        }

        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed) return;
            Point pos = e.GetPosition(this);
            // A move of up to 4 pixels on both axes counts as a click, not a drag.
            if (Math.Abs(pos.X - draggedPoint.X) <= 4 && Math.Abs(pos.Y - draggedPoint.Y) <= 4) return;
            owner.Dragged_LibItem = this;
            // This point is far from any real position, so the 4-pixel test in the module
            // drag-over handler always passes for library items.
            owner.Modul_DraggedPoint = new Point(-1000, -1000);
            // DoDragDrop blocks until the drop ends. Link means a target accepted it, and the drop
            // uses the indices stored during drag-over.
            if (DragDrop.DoDragDrop(this, this, DragDropEffects.Link) == DragDropEffects.Link)
                owner.DroppedLibItem(this);
            // This is cleared whatever the result, so the drop highlight is reset.
            owner.Dragged_LibItem = null;
            owner.Set_DragOver(null, true);
        }
    }
}
