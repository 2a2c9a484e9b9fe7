/*
 * Gives a view model a single parameterless event, CloseEvent, for listeners.
 */
using System;

namespace ScadaAdminPresentation.ViewModels.Interfaces
{
    public interface ICloseEventVM
    {
        event EventHandler CloseEvent;
    }
}
