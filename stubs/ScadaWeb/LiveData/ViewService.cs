// Stand-in for the Webstation's view service (host code, not rebuilt): a view by its id with the channel numbers bound to it.
namespace Scada.Web.Services
{
    public interface IViewService
    {
        /// <summary>Returns the view, or null if there is none with that id.</summary>
        View GetView(Guid viewId);
    }

    public class View
    {
        public List<int> BindingList { get; set; } = [];
    }

    /// <summary>Views given by the host's settings: view id to bound channel numbers.</summary>
    public class ViewService : IViewService
    {
        private readonly Dictionary<Guid, View> views;

        public ViewService(IDictionary<string, int[]> views)
        {
            this.views = (views ?? new Dictionary<string, int[]>())
                .ToDictionary(v => Guid.Parse(v.Key), v => new View { BindingList = [.. v.Value] });
        }

        public View GetView(Guid viewId) => views.GetValueOrDefault(viewId);
    }
}
