namespace Scada.Admin.Extensions.ExtSchemeEditor
{
    /// <summary>
    /// Represents the extension logic.
    /// <para>Реализует логику расширения.</para>
    /// </summary>
    public class ExtSchemeEditorLogic : ExtensionLogic
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public ExtSchemeEditorLogic(IAdminContext adminContext) : base(adminContext)
        {
            // Makes xview files open in FrmSchemeEditor.
            Project.ProjectViews.SetXviewFrmType(typeof(Forms.FrmSchemeEditor));
            EventAggregator.MainFormLoaded += OnMainFormLoaded;
        }

        private void OnMainFormLoaded(object sender, EventArgs e)
        {
            // Unsubscribes first, so the control is pre-created only on the first main-form load.
            // Later GetAsync calls then find one already initializing.
            EventAggregator.MainFormLoaded -= OnMainFormLoaded;
            WebView2Factory.Instance.InitializeNextWebView();
        }

        /// <summary>
        /// Gets the files extensions which relate to the extension logic.
        /// <para>Получает расширения файлов, которые связаны с логикой расширения.</para>
        /// </summary>
        public override ICollection<string> FileExtensions => ["xview"];

        /// <summary>
        /// Gets the extension code.
        /// <para>Получает код расширения.</para>
        /// </summary>
        public override string Code => nameof(ExtSchemeEditor);

        /// <summary>
        /// Gets the extension name to display to user.
        /// <para>Получает имя расширения для отображения пользователю.</para>
        /// </summary>
        public override string Name => "Scheme Editor";

        /// <summary>
        /// Gets the extension description.
        /// <para>Получает описание расширения.</para>
        /// </summary>
        public override string Descr => "The extension provides an editor for creating scheme views.Based on web.";
        
    }
}
