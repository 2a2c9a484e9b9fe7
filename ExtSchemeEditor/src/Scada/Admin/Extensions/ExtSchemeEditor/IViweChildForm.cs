namespace Scada.Admin.Extensions.ExtSchemeEditor
{
    /// <summary>
    /// Marks a child form that edits a view of the project.
    /// </summary>
    public interface IViweChildForm
    {
    }
}
