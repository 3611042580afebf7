/*
 * Builds a settings page from an IPage. Each register becomes one VRegister control in
 * spRegisters, and parent registers are expanded into one control per child. Extended registers go
 * into a nested panel under a checkbox that sets page.IsExEnabled, and their visibility follows
 * the page's OnIsExEnabledChanged event. Default, Read and Write are enabled when the device
 * starts and disabled when it stops. Dispose releases the device and button handlers and the
 * created controls, and must be called on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BelriZa.Core.Model;

namespace BelriZa.Core.View
{
public partial class VPage
{
/// <summary>
/// Created only when the page has extended registers; it stays null otherwise, and Dispose checks
/// for that.
/// </summary>
StackPanel spExRegisters;
CheckBox chbExEnabled;

IPage page;
public IPage Page { get { return page; } }

public VPage(IPage _page)
{
	InitializeComponent();
	page = _page;
	// This static setting is assigned before any VRegister is constructed below.
	VRegister.LineCounter = false;
	// The first pass skips extended registers. Registers that are neither IRegisterVision nor
	// TRegister_Parent get no control.
	foreach(IRegisterMemory reg in page.Registers.Values)
	{
	    if(reg.IsEx) continue;
	    if(reg is IRegisterVision)
	    {
		VRegister control = new VRegister(reg as IRegisterVision);
		spRegisters.Children.Add(control);
	    }else
	    if(reg is TRegister_Parent)
	    {
	        foreach(IRegisterVision r in (reg as TRegister_Parent).Childs)
		{
		    VRegister control = new VRegister(r as IRegisterVision);
		    spRegisters.Children.Add(control);
		}
	    }
	}
	if(page.IsExExist)
	{
		// The nested panel is added after all the ordinary controls, so the extended section
		// appears at the bottom. The checkbox is its first child.
		spExRegisters = new StackPanel();
		spRegisters.Children.Add(spExRegisters);
		chbExEnabled = new CheckBox();
		chbExEnabled.Content = "Расширенные настройки";
		chbExEnabled.Margin = new System.Windows.Thickness(5);
		chbExEnabled.Foreground = colors.Block_Foreground;
		chbExEnabled.IsChecked = false;
		spExRegisters.Children.Add(chbExEnabled);
		// Extended controls start Collapsed. They are shown only from Page_OnIsExEnabledChanged.
		foreach(IRegisterMemory reg in page.Registers.Values)
		{
		    if(!reg.IsEx) continue;
		    if(reg is IRegisterVision)
		    {
			VRegister control = new VRegister(reg as IRegisterVision);
			control.Visibility = System.Windows.Visibility.Collapsed;
			spExRegisters.Children.Add(control);
		    }else
		    if(reg is TRegister_Parent)
		    {
		        foreach(IRegisterVision r in (reg as TRegister_Parent).Childs)
			{
			    VRegister control = new VRegister(r as IRegisterVision);
			    control.Visibility = System.Windows.Visibility.Collapsed;
			    spExRegisters.Children.Add(control);
			}
		    }
		}
		// The handlers are attached after every control exists, so a visibility update always
		// finds the full set.
		chbExEnabled.Checked += ChbExEnabled_Checked;
		chbExEnabled.Unchecked += ChbExEnabled_Unchecked;
		page.OnIsExEnabledChanged += Page_OnIsExEnabledChanged;
	}
	this.Background = colors.Canvas_Background;
	brdButtons.Background = colors.Canvas_Background;
	brdButtons.BorderBrush = colors.Canvas_Border;
	btnDefault.Background = colors.Block_Background;
	btnDefault.BorderBrush = colors.Block_Border;
	btnRead.Background = colors.Block_Background;
	btnRead.BorderBrush = colors.Block_Border;
	btnWrite.Background = colors.Block_Background;
	btnWrite.BorderBrush = colors.Block_Border;
	page.Device.onStart += Device_onStart;
	page.Device.onStop += Device_onStop;
	btnDefault.IsEnabledChanged += Btn_IsEnabledChanged;
	btnRead.IsEnabledChanged += Btn_IsEnabledChanged;
	btnWrite.IsEnabledChanged += Btn_IsEnabledChanged;
	// IsEnabledChanged fires only on a change, so each button's opacity is applied once here by
	// hand. The event args are not read.
	Btn_IsEnabledChanged(btnDefault, new System.Windows.DependencyPropertyChangedEventArgs());
	Btn_IsEnabledChanged(btnWrite, new System.Windows.DependencyPropertyChangedEventArgs());
	Btn_IsEnabledChanged(btnRead, new System.Windows.DependencyPropertyChangedEventArgs());
}

public void Dispose()
{
    	page.Device.onStart -= Device_onStart;
	page.Device.onStop -= Device_onStop;
	btnDefault.IsEnabledChanged -= Btn_IsEnabledChanged;
	btnRead.IsEnabledChanged -= Btn_IsEnabledChanged;
	btnWrite.IsEnabledChanged -= Btn_IsEnabledChanged;
	if(spExRegisters != null)
	{
		if(chbExEnabled!=null)
		{
			chbExEnabled.Checked -= ChbExEnabled_Checked;
			chbExEnabled.Unchecked -= ChbExEnabled_Unchecked;
		}
		// The checkbox is removed first, so the loop below sees only register controls.
		spExRegisters.Children.Remove(chbExEnabled);
		// The loop always removes index 0 until the panel is empty. This avoids changing the
		// collection while enumerating it.
		while(spExRegisters.Children.Count > 0)
		{
			UIElement el = spExRegisters.Children[0];
			if(el is VRegister) (el as VRegister).Dispose();
			spExRegisters.Children.Remove(el);
		}
		// The nested panel is detached before the main loop, which disposes only VRegister
		// children.
		spRegisters.Children.Remove(spExRegisters);		
	}
	while(spRegisters.Children.Count > 0)
	{
		UIElement el = spRegisters.Children[0];
		if(el is VRegister) (el as VRegister).Dispose();
		spRegisters.Children.Remove(el);
	}
}

private void ChbExEnabled_Unchecked(object sender, System.Windows.RoutedEventArgs e)
{
	page.IsExEnabled = false;
}

private void ChbExEnabled_Checked(object sender, System.Windows.RoutedEventArgs e)
{
	page.IsExEnabled = true;
}

private void Page_OnIsExEnabledChanged(object sender)
{
	if(spExRegisters != null)
	{
		foreach(Object vreg in spExRegisters.Children)
		{
			// A control is visible only when extended settings are on and its register is not
			// IsHidden. For example, a hidden register stays collapsed even after the checkbox is
			// ticked.
			if(vreg is VRegister) (vreg as VRegister).Visibility = (page.IsExEnabled && !(vreg as VRegister).register.IsHidden) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
		}
	}
}

private void Device_onStop(object sender)
{
    // Device events may arrive on another thread, so button changes are queued to the UI thread
    // when needed.
    if(!this.Dispatcher.CheckAccess())
        this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() =>
        {
            btnDefault.IsEnabled = false;
            btnWrite.IsEnabled = false;
            btnRead.IsEnabled = false;
        }));
    else
    {
        btnDefault.IsEnabled = false;
        btnWrite.IsEnabled = false;
        btnRead.IsEnabled = false;
    }
}

private void Device_onStart(object sender)
{
    if(!this.Dispatcher.CheckAccess())
        this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() =>
        {
            // A read-only page can still read, but Default and Write stay disabled.
            btnDefault.IsEnabled = !page.IsReadOnly;
            btnWrite.IsEnabled = !page.IsReadOnly;
            btnRead.IsEnabled = true;
        }));
    else
    {
        btnDefault.IsEnabled = !page.IsReadOnly;
        btnWrite.IsEnabled = !page.IsReadOnly;
        btnRead.IsEnabled = true;
    }
}

private void Btn_IsEnabledChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
{
	(sender as System.Windows.Controls.Button).Opacity = (sender as System.Windows.Controls.Button).IsEnabled ? 1 : 0.3;
}

private void btnDefault_Click(object sender, System.Windows.RoutedEventArgs e)
{
	page.Default();
	// Default clears IsTaskCircler, while Read and Write set it.
	page.Device.IsTaskCircler = false;
}

private void btnRead_Click(object sender, System.Windows.RoutedEventArgs e)
{
	page.Read();
	page.Device.IsTaskCircler = true;
}

private void btnWrite_Click(object sender, System.Windows.RoutedEventArgs e)
{
	page.Write();
	page.Device.IsTaskCircler = true;
}
}

}
