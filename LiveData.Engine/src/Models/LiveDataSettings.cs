namespace LiveData.Engine.Models;

public class LiveDataSettings
{
    /// <summary>
    /// 刷新间隔，单位毫秒
    /// </summary>
    public int RefreshIntervalMs { get; set; } = 1000;

    /// <summary>
    /// 全量刷新间隔，单位毫秒
    /// </summary>
    public int FullPushIntervalMs { get; set; } = 10000;


    /// <summary>
    /// 超时时间，单位毫秒
    /// </summary>
    public int TimeoutMs { get; set; } = 60000;
}
