/*
 * Holds an int array of data points and a read-only ChannelInfo dictionary with int keys. The
 * constructor sets both, and CnlsId can be set later.
 */
using Scada.Web.Records;

namespace LiveData.Engine.Models;
public class ViewInfoCacheModel
{
    int[] dataPoints;
    IReadOnlyDictionary<int, ChannelInfo> cnls;
    public ViewInfoCacheModel(int[] dataPoints, IReadOnlyDictionary<int, ChannelInfo> cnls)
    {
        this.dataPoints = dataPoints;
        this.cnls = cnls;
    }

    public int[] DataPoints => dataPoints;
    public IReadOnlyDictionary<int, ChannelInfo> Cnls => cnls;
    public long CnlsId { get; set; }
}
