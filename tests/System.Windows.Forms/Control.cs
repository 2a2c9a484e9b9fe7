// Replacement for the WinForms Control (test run only): a control with no UI thread, so no call needs marshalling.
namespace System.Windows.Forms
{
    public class Control
    {
        public bool InvokeRequired => false;

        public void Invoke(Action method) => method();
    }
}
