/*
 * Starts and stops the data feed for each view and raises OnDataUpdated with each snapshot.
 */
using LiveData.Engine.Models;
using Scada.Web.Records;

namespace LiveData.Engine.Interfaces;
public interface IDataProvider:IDisposable
{
    void Start(string viewId);
    void Stop(string viewId);
    event EventHandler<DataUpdatedEventArgs> OnDataUpdated;
}
