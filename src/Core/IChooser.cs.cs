using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BelriZa.Controls.MyItems;
using BelriZa.Controls.Wpf;
using BelriZa.Core;
using BelriZa.Core.Model;
using BelriZa.Core.Model.Devices;
using BelriZa.Core.Model.Devices.Base;
using BelriZa.Core.Model.Devices.Controllers;
using BelriZa.Core.Model.Devices.Controllers.Base;
using BelriZa.Core.Model.Devices.Modules;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using MightyLittleBrush.Forms;
using WPFCustomMessageBox;

namespace BelriZa.Core {
    public interface IChooser
    {
        event SenderDelegate OnChoosed;
    }
}
