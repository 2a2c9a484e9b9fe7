namespace ScadaAdminPresentationCommon.EvaentArgs
{
    /// <summary>
    /// Names the element of the view that should receive focus.
    /// </summary>
    public class FocusRequestArgs(string target) : EventArgs
    {
        public string Target { get; } = target;
    }
}
