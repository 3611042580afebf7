using static BelriZa.Core.Model.Devices.Searcher;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelriZa.Core.View.Constructor
{
    /// <summary>
    /// Конструктор: блоки питания (VPower) столбцом, DIN-рейки (VDIN) с модулями (VModul),
    /// проверка бюджета тока питания, длины реек и сегментов шины S-300
    /// </summary>
    public partial class VConstructor : UserControl
    {
        public event SenderDelegate OnBack;
        public Window WindowOwner;

        public Point Modul_DraggedPoint;
        public UserControl Modul_Dragged;
        public int Modul_DropIndex;
        public int DIN_DropIndex;
        public VLibItem Dragged_LibItem;
        private UserControl dragOverTarget;

        private int dinWidth = 600;
        private bool isBusBold, isScale, isChainSolid, isChainGray;
        public bool IsBusBold { get { return isBusBold; } }

        public VConstructor()
        {
            InitializeComponent();
            dpBody.Background = colors.Canvas_Background;
            foreach (Button b in spToolbar.Children.OfType<Button>())
            {
                b.Background = colors.Block_Background;
                b.Foreground = colors.Block_Foreground;
                b.BorderBrush = colors.Block_Border;
            }
            foreach (ModulTypes t in new[] { ModulTypes.POWER1, ModulTypes.POWER2, ModulTypes.POWER3, ModulTypes.POWER4, ModulTypes.POWER5, ModulTypes.POWER6, ModulTypes.CPU_S300, ModulTypes.CS1, ModulTypes.CS2, ModulTypes.S100DI, ModulTypes.S100DO, ModulTypes.S100RO,
                ModulTypes.S100AI, ModulTypes.S100AO, ModulTypes.S100RTD, ModulTypes.S100TC, ModulTypes.S100UI, ModulTypes.S100UAI })
                spLibrary.Children.Add(new VLibItem(this, t, t.ToString()));
            AddDin();
        }

        #region Элементы

        private IEnumerable<VPower> Powers { get { return spPowers.Children.OfType<VPower>(); } }
        private IEnumerable<VDIN> Dins { get { return spDINs.Children.OfType<VDIN>(); } }
        private IEnumerable<VModul> Moduls { get { return Dins.SelectMany(d => d.Moduls); } }

        private VDIN AddDin()
        {
            VDIN din = new VDIN(this, dinWidth);
            spDINs.Children.Add(din);
            return din;
        }

        private VPower AddPower(ModulTypes type, int index)
        {
            VPower power = new VPower(this, type);
            power.Width = spPowers.Width;
            power.Height = power.PowerHeight;
            power.OnSelection += Item_OnSelection;
            power.OnDelete += Item_OnDelete;
            InsertPower(power, index);
            CheckPowers();
            return power;
        }

        /// <summary>
        /// Вставка блока питания между закреплёнными сверху и снизу (index &lt; 0 - в конец)
        /// </summary>
        private void InsertPower(VPower power, int index)
        {
            spPowers.Children.Remove(power);
            // Counts are taken after removal so the block does not count itself. Example: 5 other
            // blocks, 1 locked on top and 2 at the bottom give allowed positions 1..3; -1 or
            // anything above 3 becomes 3.
            int first = GetLockedPowers(VPower.LockDirections.TOP).Count, last = spPowers.Children.Count - GetLockedPowers(VPower.LockDirections.BOTTOM).Count;
            if (index < 0 || index > last) index = last;
            // Math.Max keeps the block below the top-locked ones.
            spPowers.Children.Insert(Math.Max(index, first), power);
        }

        private VModul AddModul(ModulTypes type, int din_index, int index, int active_count = -1)
        {
            VModul modul = new VModul(this, type);
            if (active_count >= 0) modul.CurActiveCount = active_count;
            VDIN din = (din_index >= 0 && din_index < spDINs.Children.Count) ? spDINs.Children[din_index] as VDIN : null;
            // If the requested rail is out of range or cannot take the module, the module goes to
            // the first rail that can, or to a new rail, and the requested position is dropped.
            if (din == null || !din.CanAddModul(modul))
            {
                din = Dins.FirstOrDefault(d => d.CanAddModul(modul)) ?? AddDin();
                index = -1;
            }
            modul.OnSelection += Item_OnSelection;
            modul.OnDelete += Item_OnDelete;
            din.InsertModul(modul, index);
            din.CheckModuls();
            CheckPowers();
            return modul;
        }

        private void Item_OnSelection(object sender)
        {
            // Keeps at most one selected item across power blocks and modules.
            foreach (VPower p in Powers) if (p != sender) p.IsSelected = false;
            foreach (VModul m in Moduls) if (m != sender) m.IsSelected = false;
        }

        private void Item_OnDelete(object sender)
        {
            if (sender is VPower) spPowers.Children.Remove(sender as VPower);
            if (sender is VModul)
            {
                VDIN din = (sender as VModul).DIN;
                din.spModuls.Children.Remove(sender as VModul);
                din.CheckModuls();
            }
            CheckPowers();
        }

        #endregion

        #region Перетаскивание

        public bool source_is_modul(VLibItem item)
        {
            return item != null && !item.IsPower;
        }

        public void Set_DragOver(UserControl target, bool ok)
        {
            dragOverTarget = target;
            foreach (VPower p in Powers) { p.IsDragOver = p == target; p.IsDragOverOk = ok; }
            foreach (VModul m in Moduls) { m.IsDragOver = m == target; m.IsDragOverOk = ok; }
        }

        public int GetPowerIndex(VPower power) { return spPowers.Children.IndexOf(power); }
        public int GetDinIndex(VModul modul) { return spDINs.Children.IndexOf(modul.DIN); }
        public int GetModulIndex(VModul modul) { return modul.DIN.spModuls.Children.IndexOf(modul); }

        public void CopyPower(VPower power, int index)
        {
            Set_DragOver(null, true);
            // AddPower has already checked the budget with the default percent, so the budget is
            // checked again after the copied percent is set.
            AddPower(power.type, index).MaxPowerPercent = power.MaxPowerPercent;
            CheckPowers();
        }

        public void DroppedPower(VPower power, int index)
        {
            Set_DragOver(null, true);
            if (power.IsLocked) return;
            InsertPower(power, index);
            CheckPowers();
        }

        public void CopyModul(VModul modul, int din_index, int index)
        {
            Set_DragOver(null, true);
            AddModul(modul.type, din_index, index, modul.CurActiveCount);
        }

        public void DroppedModul(VModul modul, int din_index, int index)
        {
            Set_DragOver(null, true);
            if (modul.IsLocked || din_index < 0 || din_index >= spDINs.Children.Count) return;
            VDIN old_din = modul.DIN, din = spDINs.Children[din_index] as VDIN;
            // Capacity is checked only when changing rails; reordering within one rail is always
            // allowed. Both rails are rechecked afterwards.
            if (din != old_din && !din.CanAddModul(modul)) return;
            din.InsertModul(modul, index);
            old_din.CheckModuls();
            din.CheckModuls();
            CheckPowers();
        }

        public void DroppedLibItem(VLibItem item)
        {
            // A power item is accepted only over a power block or over no target, and no target
            // appends it. A module item needs a module or a rail under it.
            if (item.IsPower && (dragOverTarget is VPower || dragOverTarget == null))
                AddPower(item.type, dragOverTarget == null ? -1 : Modul_DropIndex);
            else if (!item.IsPower && (dragOverTarget is VModul || dragOverTarget is VDIN))
                AddModul(item.type, DIN_DropIndex, Modul_DropIndex);
        }

        private void spPowers_DragOver(object sender, DragEventArgs e)
        {
            bool ok = e.Data.GetDataPresent(typeof(VLibItem)) && Dragged_LibItem != null && Dragged_LibItem.IsPower;
            e.Effects = ok ? DragDropEffects.Link : DragDropEffects.None;
            // Clears every highlight and the target, so a drop here appends the power block at the
            // end.
            if (ok) Set_DragOver(null, true);
            e.Handled = true;
        }

        #endregion

        #region Закрепление

        public void MovePower(VPower power, int index, VPower.LockDirections direction)
        {
            spPowers.Children.Remove(power);
            // For BOTTOM the index counts from the end: with 4 other blocks and index 1 the block
            // goes to position 3, leaving one block below it. The result is clamped to the valid
            // insert range.
            int position = (direction == VPower.LockDirections.BOTTOM) ? spPowers.Children.Count - index : index;
            spPowers.Children.Insert(Math.Max(0, Math.Min(position, spPowers.Children.Count)), power);
        }

        public List<VPower> GetLockedPowers(VPower.LockDirections direction)
        {
            return Powers.Where(p => p.IsLocked && p.LockDirection == direction).ToList();
        }

        public void Unlocked(VPower power, VPower.LockDirections direction)
        {
            // The locked list is taken before the move. For BOTTOM it is reversed so that index 0
            // is the block nearest the bottom edge.
            var locked = GetLockedPowers(direction);
            MovePower(power, locked.Count, direction);
            if (direction == VPower.LockDirections.BOTTOM) locked.Reverse();
            for (int i = 0; i < locked.Count; i++) locked[i].LOCKED_POWER_INDEX = i;
        }

        #endregion

        #region Проверки

        /// <summary>
        /// Бюджет питания: ток модулей (мА) распределяется по блокам питания пропорционально их допустимой мощности;
        /// при перегрузке повышается мощность первого незакреплённого блока, который это допускает
        /// </summary>
        public void CheckPowers()
        {
            // ModulPower is in mA and is divided by 1000 before it is compared with SafePower.
            // Example: modules of 500 and 700 mA need 1.2; blocks with SafePower 1.0 and 3.0 get
            // UsedPower 0.3 and 0.9.
            double need = Moduls.Sum(m => m.ModulPower) / 1000.0;
            double safe = Powers.Sum(p => p.SafePower);
            // With no power blocks, or a total SafePower of zero, every share is 0 rather than a
            // division by zero.
            foreach (VPower p in Powers) p.UsedPower = (safe > 0) ? need * p.SafePower / safe : 0;
            // At most one block is upgraded per call.
            if (need > safe)
            {
                VPower upgradable = Powers.FirstOrDefault(p => p.IsCanUpgrade);
                if (upgradable != null) upgradable.Upgrade();
            }
        }

        /// <summary>
        /// Сегменты шины S-300: подряд стоящие модули S-300 по всем рейкам до разрыва шины
        /// </summary>
        public void CheckDins()
        {
            var moduls = Moduls.ToList();
            int start = -1;
            // The rails are walked as one flattened sequence, so a bus segment can run from the
            // end of one rail onto the next. The loop goes one step past the last module so that a
            // segment still open at the end is closed.
            for (int i = 0; i <= moduls.Count; i++)
            {
                bool inBus = i < moduls.Count && moduls[i].IsS300;
                if (inBus && start < 0) start = i;
                // A bus breaker closes the segment and belongs to it. Example: S-300 A, S-300 B
                // (breaker), S-300 C, other D gives segments 0..1 and 2..2.
                bool end = start >= 0 && (!inBus || moduls[i].IsBusBreaker || i == moduls.Count - 1);
                if (i < moduls.Count && !inBus) moduls[i].IsBus = VModul.BusOption.None;
                if (!end) continue;
                int stop = inBus ? i : i - 1;
                // Every module of a segment stores the whole segment's current in mA.
                int mA = moduls.Skip(start).Take(stop - start + 1).Sum(m => m.ModulPower);
                for (int j = start; j <= stop; j++)
                {
                    // Start is tested first, so a one-module segment is marked Start, never End.
                    moduls[j].IsBus = (j == start) ? VModul.BusOption.Start : (j == stop) ? VModul.BusOption.End : VModul.BusOption.In;
                    moduls[j].IsBus_StartIndex = start;
                    moduls[j].IsBus_StopIndex = stop;
                    moduls[j].IsBus_mA = mA;
                }
                start = -1;
            }
            UpdateBusSelection();
        }

        public void UpdateBusSelection()
        {
            foreach (VDIN din in Dins)
            {
                din.ClearBusSelection();
                var moduls = din.Moduls;
                for (int i = 0; i < moduls.Count; i++)
                {
                    if (moduls[i].IsBus == VModul.BusOption.None) continue;
                    int first = i;
                    while (i + 1 < moduls.Count && moduls[i + 1].IsBus != VModul.BusOption.None && moduls[i + 1].IsBus_StartIndex == moduls[first].IsBus_StartIndex) i++;
                    din.AddBusSelection(first, i, "Шина S-300: " + moduls[first].IsBus_mA + " мА");
                }
            }
        }

        #endregion

        #region Команды

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            if (OnBack != null) OnBack(this);
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            VChooserWindow wnd = new VChooserWindow();
            wnd.Owner = WindowOwner;
            wnd.ShowInTaskbar = false;
            if (wnd.ShowDialog() != true || wnd.SubResult == null) return;
            ModulTypes type = (ModulTypes)wnd.SubResult;
            // Relies on POWER1..POWER6 being consecutive enum values.
            if (type >= ModulTypes.POWER1 && type <= ModulTypes.POWER6) AddPower(type, -1);
            else
            {
                VModul selected = Moduls.FirstOrDefault(m => m.IsSelected);
                // A new module goes right after the selected one, otherwise at the end of the last
                // rail.
                AddModul(type, selected == null ? spDINs.Children.Count - 1 : GetDinIndex(selected), selected == null ? -1 : GetModulIndex(selected) + 1);
            }
        }

        private void btnConfig_Click(object sender, RoutedEventArgs e)
        {
            VConfigWindow wnd = new VConfigWindow(dinWidth, isBusBold, isScale, isChainSolid, isChainGray);
            wnd.Owner = WindowOwner;
            wnd.ShowInTaskbar = false;
            if (wnd.ShowDialog() != true) return;
            dinWidth = wnd.DinWidth;
            isBusBold = wnd.IsBusBold;
            isScale = wnd.IsScale;
            isChainSolid = wnd.IsChainSolid;
            isChainGray = wnd.IsChainGray;
            // Settings from the dialog apply only when it returns true, and existing rails take
            // the new width.
            foreach (VDIN din in Dins) din.DinWidth = dinWidth;
            foreach (VModul m in Moduls) m.brdBus.Background = isBusBold ? colors.Canvas_Foreground : colors.Block_Background;
            CheckPowers();
        }

        public void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                // The cast gives both sides of ?? a common type. A selected power block takes
                // precedence over a selected module.
                UserControl selected = (UserControl)Powers.FirstOrDefault(p => p.IsSelected) ?? Moduls.FirstOrDefault(m => m.IsSelected);
                if (selected != null) Item_OnDelete(selected);
            }
            else if (e.Key == Key.Insert) btnAdd_Click(sender, e);
            else if (e.Key == Key.Escape) btnBack_Click(sender, e);
        }

        #endregion
    }
}
