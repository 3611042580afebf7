/*
 * Declares a single event, OnChoosed, that an implementer raises when a selection is made; it
 * passes only the sender.
 */
using BelriZa.Core;
using BelriZa.Core.Model;
using BelriZa.Core.Model.Devices;
using BelriZa.Core.Model.Devices.Base;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace BelriZa.Core {
    public interface IChooser
    {
        event SenderDelegate OnChoosed;
    }
}
