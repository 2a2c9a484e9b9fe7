// Stand-in for the SCADA platform's project views: the view entries kept in a plain JSON file, and one file per view.
using System.IO;
using System.Text.Json;
using Scada.CustomDataExt.Interfaces;
using Scada.CustomDataExt.Models;

namespace Scada.Admin.Project
{
    public class ProjectViews : IProjectViews
    {
        private static readonly JsonSerializerOptions jsonOptions = new() { WriteIndented = true };
        private readonly List<ViewMeta> metas = new();
        private bool loaded;

        public ProjectViews(string projectDir)
        {
            ViewDir = Path.Combine(projectDir, "Views");
        }

        /// <summary>The form type that opens view files, set by the extension that edits them.</summary>
        public static Type XviewFrmType { get; private set; }

        public static void SetXviewFrmType(Type frmType)
        {
            XviewFrmType = frmType;
        }

        public string ViewDir { get; }
        public string ImagesDir => Path.Combine(ViewDir, "images");
        public string ConfigFile => Path.Combine(ViewDir, "Views.json");

        /// <summary>Reads the entries of a views file; a missing file gives none.</summary>
        public static List<ViewMeta> Read(string configFile)
        {
            return File.Exists(configFile)
                ? JsonSerializer.Deserialize<List<ViewMeta>>(File.ReadAllText(configFile), jsonOptions) ?? new()
                : new();
        }

        private void EnsureLoaded()
        {
            if (!loaded)
                Load();
        }

        private void Write()
        {
            Directory.CreateDirectory(ViewDir);
            File.WriteAllText(ConfigFile, JsonSerializer.Serialize(metas, jsonOptions));
        }

        public IEnumerable<ViewMeta> Load()
        {
            metas.Clear();
            metas.AddRange(Read(ConfigFile).OrderBy(x => x.Order));
            loaded = true;
            return metas.ToList();
        }

        public void Add(ViewMeta meta)
        {
            EnsureLoaded();
            metas.Add(meta);

            if (meta.Type == ViewMetaType.View)
            {
                string fileName = Path.Combine(ViewDir, meta.FileName);
                Directory.CreateDirectory(ViewDir);
                if (!File.Exists(fileName))
                    File.WriteAllText(fileName, JsonSerializer.Serialize(new { id = meta.Id.ToString(), name = meta.Name }));
            }

            Write();
        }

        public void Edit(params ViewMeta[] items)
        {
            EnsureLoaded();

            foreach (ViewMeta item in items)
            {
                int index = metas.FindIndex(x => x.Id == item.Id);
                if (index >= 0)
                    metas[index] = item;
            }

            Write();
        }

        public void Remove(params ViewMeta[] items)
        {
            EnsureLoaded();

            foreach (ViewMeta item in items)
            {
                if (metas.RemoveAll(x => x.Id == item.Id) > 0 && item.Type == ViewMetaType.View)
                    File.Delete(Path.Combine(ViewDir, item.FileName));
            }

            Write();
        }

        public void Clear()
        {
            metas.Clear();
            loaded = false;
        }
    }
}
