using Scada.Admin.Interfaces;

namespace SelroTor.ViewModels.Messages.DocumentMessage;

/// <summary>
/// Sent by the dock manager when a document tab has been closed.
/// </summary>
public class DocumentClosedMessage(string contentId, IChildForm form)
{
    public string ContentId { get; } = contentId;
    public IChildForm Form { get; } = form;
}
