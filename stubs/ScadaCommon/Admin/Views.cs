// Stand-in for the SCADA platform's view metadata: the entries of a project's views file and the contract that keeps them.
using System.Text.Json.Serialization;
using Scada.CustomDataExt.Models;

namespace Scada.CustomDataExt.Models
{
    public enum ViewMetaType
    {
        Root,
        Folder,
        View
    }

    /// <summary>A folder or a view of the project; a view's scheme lives in its own file named after its Id.</summary>
    public class ViewMeta
    {
        /// <summary>The extension of view files.</summary>
        public const string FileExtension = ".xview";

        public Guid Id { get; set; }
        public Guid? ParentId { get; set; }
        public string Name { get; set; }
        public ViewMetaType Type { get; set; }
        public bool IsVisible { get; set; } = true;
        /// <summary>The place among the items of the same folder.</summary>
        public int Order { get; set; }

        /// <summary>The view file name within the project's view folder.</summary>
        [JsonIgnore]
        public string FileName => Id + FileExtension;
    }
}

namespace Scada.CustomDataExt.Interfaces
{
    /// <summary>The views of a project: the entries kept in ConfigFile, the view files in ViewDir.</summary>
    public interface IProjectViews
    {
        string ViewDir { get; }
        string ImagesDir { get; }
        string ConfigFile { get; }
        /// <summary>Reads the entries from the file, ordered by Order.</summary>
        IEnumerable<ViewMeta> Load();
        /// <summary>Adds an entry; a new view also gets its file.</summary>
        void Add(ViewMeta meta);
        /// <summary>Replaces the entries that have the same Ids.</summary>
        void Edit(params ViewMeta[] metas);
        /// <summary>Removes the entries and the files of the views among them.</summary>
        void Remove(params ViewMeta[] metas);
        /// <summary>Forgets the loaded entries; the file stays as it is.</summary>
        void Clear();
    }
}
