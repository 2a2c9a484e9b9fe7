/*
 * Event data for one view update. It carries the full snapshot, an optional diff against the
 * previous snapshot, and that previous snapshot's id.
 */
namespace LiveData.Engine.Models;

public class DataUpdatedEventArgs : EventArgs
{
    public Guid CurrentId { get; }

    public string ViewId { get; }

    public DataMessage Data { get; }

    /// <summary>
    /// LastData与CurrentData的差异
    /// </summary>
    public DataMessage? Diff { get; }

    /// <summary>
    /// Subscribers compare this with the id they last pushed to decide whether the diff applies.
    /// </summary>
    public Guid LastDataId { get; }
    public Guid CurrentDataId => Data.Id;

    public DataUpdatedEventArgs(string viewId, DataMessage data, DataMessage? diff, Guid lastDataId)
    {
        ViewId = viewId;
        Data = data;
        Diff = diff;
        LastDataId = lastDataId;
        CurrentId = data.Id;
    }
}
