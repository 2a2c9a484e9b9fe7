using Scada.Admin.Project;
using Scada.CustomDataExt.Models;

namespace Scada.Admin.Extensions.ExtSchemeEditor
{
    /// <summary>
    /// Builds what the editor page asks for: the tree of the project's views and the document of a view.
    /// </summary>
    public class ViewBuilder
    {
        /// <summary>
        /// A folder or a view with the items inside it.
        /// </summary>
        public class ViewTreeNode
        {
            public Guid Id { get; set; }
            public string Name { get; set; }
            public ViewMetaType Type { get; set; }
            public bool IsVisible { get; set; }
            public List<ViewTreeNode> Children { get; } = new();
        }

        /// <summary>
        /// The scheme document of a view as its JSON text, empty when the view has no file.
        /// </summary>
        public record ViewDocument(Guid Id, string Json);

        /// <summary>
        /// Builds the tree from the views config file; an item whose folder is not found goes to the top.
        /// </summary>
        public List<ViewTreeNode> BuildTree(string configFile)
        {
            var metas = ProjectViews.Read(configFile).OrderBy(x => x.Order).ToList();
            var nodes = metas.ToDictionary(x => x.Id, x => new ViewTreeNode
            {
                Id = x.Id,
                Name = x.Name,
                Type = x.Type,
                IsVisible = x.IsVisible
            });
            var roots = new List<ViewTreeNode>();

            foreach (ViewMeta meta in metas)
            {
                if (meta.ParentId is Guid parentId && nodes.TryGetValue(parentId, out ViewTreeNode parent))
                    parent.Children.Add(nodes[meta.Id]);
                else
                    roots.Add(nodes[meta.Id]);
            }

            return roots;
        }

        /// <summary>
        /// Reads the document of the view from its file in the view folder.
        /// </summary>
        public ViewDocument GetView(Guid id, string viewDir)
        {
            string fileName = Path.Combine(viewDir, new ViewMeta { Id = id }.FileName);
            return new ViewDocument(id, File.Exists(fileName) ? File.ReadAllText(fileName) : "");
        }
    }
}
