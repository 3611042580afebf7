/*
 * Shows one discovered device as a clickable list entry, with its address or IP text and its type
 * text. Mouse enter and leave drive a hover state, and mouse down sets the selected state. Every
 * change to either state calls RePrint, which picks colours from the four hover and selection
 * combinations. Becoming selected raises OnSelected, and a double-click raises OnChoosen; both
 * pass this element as sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static BelriZa.Core.Model.Devices.Searcher;

namespace BelriZa.Core.View
{
    public partial class SearchElement : UserControl
    {
        SearchWindow.DeviceInfo info;

        public event SenderDelegate OnChoosen;
        public event SenderDelegate OnSelected;

        /// <summary>
        /// The setter acts only when the value changes. OnSelected fires only on the change to
        /// true, so clearing the selection from outside raises nothing.
        /// </summary>
        public Boolean IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    if (IsSelected) OnSelected(this);
                    RePrint();
                }
            }
        }

        /// <summary>
        /// Hover state. It is set only by the mouse enter and leave handlers.
        /// </summary>
        public Boolean IsDirected
        {
            get
            {
                return isDirected;
            }
            private set
            {
                if (isDirected != value)
                {
                    isDirected = value;
                    RePrint();
                }
            }
        }
        Boolean isSelected = false;
        Boolean isDirected = false;

        public SearchElement(SearchWindow.DeviceInfo _info)
        {
            InitializeComponent();
            info = _info;
            // These three checks cover address only, IP only, and both ("IP:address"). If neither
            // is present, tblAddress keeps the text it has from the markup.
            if (info.Address.HasValue && String.IsNullOrEmpty(info.IP)) tblAddress.Text = info.GetAddressString();
            if (!info.Address.HasValue && !String.IsNullOrEmpty(info.IP)) tblAddress.Text = info.GetIPString();
            if (info.Address.HasValue && !String.IsNullOrEmpty(info.IP)) tblAddress.Text = info.GetIPString() + ":" + info.GetAddressString();
            tblType.Text = info.GetTypeString();
            // A device whose type is missing or Unindefined is dimmed and disabled. A disabled
            // element gets no mouse events, so it cannot be hovered, selected or chosen.
            if(info.Type == null || info.Type == ModulTypes.Unindefined)
            {
                this.Opacity = 0.6;
                this.IsEnabled = false;
            }
            RePrint();
        }

        /// <summary>
        /// Selection picks the fill and text colours, and hover picks the border colour. For
        /// example, selected but not hovered gives Block_Background fill, Block_Border border and
        /// Windows_Foreground text.
        /// </summary>
        private void RePrint()
        {
            if (IsSelected && IsDirected)
            {
                brdOuter.Background = colors.Block_Background;
                brdOuter.BorderBrush = colors.Windows_Foreground;
                tblAddress.Foreground = colors.Windows_Foreground;
                tblType.Foreground = colors.Windows_Foreground;
            }
            else if(IsSelected && !IsDirected)
            {
                brdOuter.Background = colors.Block_Background;
                brdOuter.BorderBrush = colors.Block_Border;
                tblAddress.Foreground = colors.Windows_Foreground;
                tblType.Foreground = colors.Windows_Foreground;
            }
            else if (!IsSelected && IsDirected)
            {

                brdOuter.Background = colors.Windows_Background;
                brdOuter.BorderBrush = colors.Windows_Foreground;
                tblAddress.Foreground = colors.Block_Foreground;
                tblType.Foreground = colors.Block_Foreground;
            }
            else
            {
                brdOuter.Background = colors.Windows_Background;
                brdOuter.BorderBrush = colors.Block_Border;
                tblAddress.Foreground = colors.Block_Foreground;
                tblType.Foreground = colors.Block_Foreground;
            }
        }

        public SearchWindow.DeviceInfo Info
        {
            get
            {
                return info;
            }
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            IsDirected = true;
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            IsDirected = false;
        }

        /// <summary>
        /// The first click of a double-click also arrives here, so the element is already selected
        /// when OnChoosen fires.
        /// </summary>
        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsSelected = true;
        }

        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled keeps the double-click from bubbling to parent elements.
            e.Handled = true;
            OnChoosen(this);
        }
    }
}
