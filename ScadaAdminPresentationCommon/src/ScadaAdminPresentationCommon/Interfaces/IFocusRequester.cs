/*
 * Exposes an event carrying FocusRequestArgs for objects that raise focus requests.
 */
using ScadaAdminPresentationCommon.EvaentArgs;
using System;

namespace ScadaAdminPresentationCommon.Interfaces
{
    public interface IFocusRequester
    {
        event EventHandler<FocusRequestArgs> FocusRequestEvent;
    }
}
