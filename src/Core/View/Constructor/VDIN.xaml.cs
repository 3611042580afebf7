using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BelriZa.Core.View.Constructor
{
    /// <summary>
    /// DIN-рейка конструктора: модули друг за другом, длина рейки в мм (1.3 пикселя на мм)
    /// </summary>
    public partial class VDIN : UserControl
    {
        private const double PixelsPerMm = 1.3;
        private VConstructor owner;
        private int dinWidth;

        public VDIN(VConstructor _owner, int _dinWidth)
        {
            InitializeComponent();
            owner = _owner;
            brdBody.Background = colors.Canvas_Background;
            brdBody.BorderBrush = colors.Block_Border;
            DinWidth = _dinWidth;
        }

        public int DinWidth
        {
            get { return dinWidth; }
            set
            {
                dinWidth = value;
                // Example: 500 mm gives 652 px.
                MinWidth = dinWidth * PixelsPerMm + 2;
                CheckModuls();
            }
        }

        public List<VModul> Moduls
        {
            get { return spModuls.Children.OfType<VModul>().ToList(); }
        }

        private int UsedLength
        {
            get { return Moduls.Sum(m => m.ModulLength); }
        }

        public void InsertModul(VModul modul, int index)
        {
            // A WPF element can have only one parent, so the module must leave its old rail before
            // the insert. Removing it from this rail too keeps it out of the counts below.
            if (modul.DIN != null && modul.DIN != this) modul.DIN.spModuls.Children.Remove(modul);
            spModuls.Children.Remove(modul);
            // Locked modules sit at the rail ends, so an inserted one may only go between the two
            // locked blocks. Example: 6 children, 1 locked left and 2 locked right give first 1
            // and last 4. Index 0 becomes 1 and index 9 becomes 4.
            int first = GetLockedModuls(VModul.LockDirections.LEFT).Count, last = spModuls.Children.Count - GetLockedModuls(VModul.LockDirections.RIGHT).Count;
            if (index < 0 || index > last) index = last;
            spModuls.Children.Insert(System.Math.Max(index, first), modul);
            modul.DIN = this;
        }

        public void MoveModul(VModul modul, int index, VModul.LockDirections direction)
        {
            spModuls.Children.Remove(modul);
            // Right-side positions count from the end. With 5 children left after the removal,
            // index 0 puts the module last and index 2 puts it at position 3.
            int position = (direction == VModul.LockDirections.RIGHT) ? spModuls.Children.Count - index : index;
            spModuls.Children.Insert(System.Math.Max(0, System.Math.Min(position, spModuls.Children.Count)), modul);
        }

        public List<VModul> GetLockedModuls(VModul.LockDirections direction)
        {
            return Moduls.Where(m => m.IsLocked && m.LockDirection == direction).ToList();
        }

        public void Unlocked(VModul modul, VModul.LockDirections direction)
        {
            var locked = GetLockedModuls(direction);
            MoveModul(modul, locked.Count, direction);
            if (direction == VModul.LockDirections.RIGHT) locked.Reverse();
            // The rest are renumbered so that index 0 is the outermost. For the right side the
            // list is reversed so the rightmost gets 0.
            for (int i = 0; i < locked.Count; i++) locked[i].LOCKED_MODUL_INDEX = i;
        }

        public bool CanAddModul(VModul modul)
        {
            // If modul already sits on this rail, its length is counted twice. The module
            // drag-over handler overrides the result for moves within one rail.
            return UsedLength + modul.ModulLength <= DinWidth;
        }

        public bool CanAddModul(VLibItem item)
        {
            return UsedLength + VModul.GetTypeLength(item.type) <= DinWidth;
        }

        public int GetLengthBefore(VModul modul)
        {
            // A module that is not on this rail gives the total used length.
            return Moduls.TakeWhile(m => m != modul).Sum(m => m.ModulLength);
        }

        public int GetLengthAfter(VModul modul)
        {
            // The result is negative when the modules overrun the rail.
            return DinWidth - GetLengthBefore(modul) - modul.ModulLength;
        }

        /// <summary>
        /// Проверка размещения: модули, выходящие за длину рейки, отмечаются
        /// </summary>
        public void CheckModuls()
        {
            int length = 0;
            foreach (VModul modul in Moduls)
            {
                length += modul.ModulLength;
                // This is a running total, so every module from the first overflow on is flagged.
                // Example: a 200 mm rail with modules of 82, 55, 55 and 55 gives totals of 82,
                // 137, 192 and 247, and only the fourth is flagged.
                modul.IsAlert = length > DinWidth;
                modul.UpdateLength();
                modul.Check();
            }
            // This is skipped while the constructor runs, because the rail is not yet a child of
            // the owner's panel.
            if (owner != null && owner.spDINs.Children.Contains(this)) owner.CheckDins();
        }

        /// <summary>
        /// Отметка сегмента шины S-300 под модулями с first по last
        /// </summary>
        public void AddBusSelection(int first, int last, string text)
        {
            var moduls = Moduls;
            // Offsets use pixel widths, not millimetres. first and last are inclusive indices.
            double left = moduls.Take(first).Sum(m => m.Width);
            VBusSelection bus = new VBusSelection();
            bus.Width = moduls.Skip(first).Take(last - first + 1).Sum(m => m.Width);
            bus.Height = cnvBus.Height;
            bus.SetText(text);
            Canvas.SetLeft(bus, left);
            cnvBus.Children.Add(bus);
        }

        public void ClearBusSelection()
        {
            cnvBus.Children.Clear();
        }

        private void UserControl_DragOver(object sender, DragEventArgs e)
        {
            bool data_modul = e.Data.GetDataPresent(typeof(VModul));
            bool data_libitm = e.Data.GetDataPresent(typeof(VLibItem)) && owner.source_is_modul(owner.Dragged_LibItem);
            if (!data_modul && !data_libitm)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }
            if (data_libitm) e.Effects = DragDropEffects.Link;
            // A dragged module is always reported as fitting here.
            owner.Set_DragOver(this, data_libitm ? CanAddModul(owner.Dragged_LibItem) : true);
            owner.DIN_DropIndex = owner.spDINs.Children.IndexOf(this);
            // A drop on the bare rail appends after the last child.
            owner.Modul_DropIndex = spModuls.Children.Count;
            e.Handled = true;
        }
    }
}
