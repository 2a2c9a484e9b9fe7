using CommunityToolkit.Mvvm.ComponentModel;

namespace XvisualCommon.AOP.LoadingAOP
{
    /// <summary>
    /// The busy state that the main window shows over its content.
    /// </summary>
    public interface ILoadingManager
    {
        bool IsLoading { get; }
    }

    public partial class LoadingManager : ObservableObject, ILoadingManager
    {
        [ObservableProperty]
        private bool _isLoading;
    }

    /// <summary>
    /// Marks a method that shows the busy state while it runs: after Delay milliseconds, for at
    /// most Timeout milliseconds. The process-wide loading manager is LoadingManager.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class LoadingAttribute : Attribute
    {
        public LoadingAttribute(int timeout, int delay)
        {
            Timeout = timeout;
            Delay = delay;
        }

        public int Timeout { get; }
        public int Delay { get; }

        public static ILoadingManager LoadingManager { get; } = new LoadingManager();
    }
}
