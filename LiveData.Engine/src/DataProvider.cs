using System.Collections.Concurrent;
using FluentScheduler;
using LiveData.Engine.Interfaces;
using LiveData.Engine.Models;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Scada.Comm.Extensions;
using Scada.Data.Models;
using Scada.Log;
using Scada.Transport;
using Scada.Web.Records;
using Scada.Web.Services;
using ScadaWeb.Abstractions;

namespace LiveData.Engine
{
    /// <summary>
    /// Провайдер данных, который предоставляет методы для запуска и остановки
    /// получения данных по конкретному представлению, а также событие обновления данных.
    /// </summary>
    internal class DataProvider : IDataProvider
    {
        #region Fields

        /// <summary>
        /// Провайдер сервисов для доступа к библиотекам Scada
        /// </summary>
        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// Настройки приложения
        /// </summary>
        private readonly LiveDataSettings _settings;

        private readonly IMemoryCache _cache;

        private readonly ChannelInfoCache _cnlCache;

        private readonly IViewService _viewService;

        /// <summary>
        /// Журнал
        /// </summary>
        private readonly ILog _logger;

        private readonly ConcurrentDictionary<string, bool> _activeTasks;

        private readonly ConcurrentDictionary<string, ViewInfoCacheModel> _viewCnlCache;
        #endregion Fields

        #region Constructors

        public DataProvider(IServiceProvider serviceProvider, LiveDataSettings settings, IMemoryCache cache, ChannelInfoCache cnlCache, IViewService viewService, ILog logger)
        {
            _serviceProvider = serviceProvider;
            _settings = settings;
            _cache = cache;
            _cnlCache = cnlCache;
            _viewService = viewService;
            _logger = logger;

            _activeTasks = new ConcurrentDictionary<string, bool>();
            _viewCnlCache = new();
        }

        #endregion Constructors


        private void RefreshData(string viewId)
        {
            try
            {
                // Получаем текущие данные
                var currentData = GetCurrentData(viewId);
                var dataMessage = new DataMessage { Data = currentData };

                // Получаем предыдущее состояние из кэша
                _cache.TryGetValue("LastData_" + viewId, out DataMessage lastData);
                _cache.Set("LastData_" + viewId, dataMessage, TimeSpan.FromMilliseconds(_settings.RefreshIntervalMs * 2));

                // Создаем DiffMessage с изменениями относительно предыдущего состояния
                var diffMessage = CreateDiffMessage(dataMessage, lastData);

                // Генерируем событие обновления данных
                OnDataUpdated?.Invoke(this, new DataUpdatedEventArgs(viewId, dataMessage, diffMessage, lastData?.Id ?? Guid.Empty));
            }
            catch (Exception ex)
            {
                _logger.WriteError(ex, $"Error refreshing data for view {viewId}: {ex.Message}");
            }
        }

        public ViewInfoCacheModel GetViewCnls(string viewId)
        {
            return _viewCnlCache.GetOrAdd(viewId, static (s, ctx) =>
            {
                using var scope = ctx._serviceProvider.CreateScope();
                var channelsInView = ctx._viewService.GetView(Guid.Parse(s)).BindingList.ToArray().SelectMany(x=> ctx._cnlCache.Channels.Values.Where(c => c.Number == x || c.StartNumber == x)).OrderBy(x => x.Number).DistinctBy(x=> x.Number).ToList().AsReadOnly();
                var dataCnls = channelsInView.Select(x => x.Number).ToArray();
                var cnls = channelsInView.Where(x => x.IsSubChannelInString == false).DistinctBy(x => x.Number).ToDictionary(x => x.Number, x => x).AsReadOnly();
                return new ViewInfoCacheModel(dataCnls, cnls);
            }, this);
        }
        private Dictionary<string, DataItem> GetCurrentData(string viewId)
        {

            using var scope = _serviceProvider.CreateScope();
            var clientAccessor = scope.ServiceProvider.GetRequiredService<IClientAccessor>();
            ViewInfoCacheModel viewInfoCacheModel = GetViewCnls(viewId);
            CnlData[] dataSource = Array.Empty<CnlData>();
            if (viewInfoCacheModel.CnlsId > 0)
            {
                // если List токенов уже был ранее создан, то получим данные как список значений
                var cnlsId = viewInfoCacheModel.CnlsId;
                dataSource = clientAccessor.ScadaClient.GetCurrentData(ref cnlsId);
                viewInfoCacheModel.CnlsId = cnlsId;
            }
            if (viewInfoCacheModel.CnlsId <= 0)
            {
                // если List токенов еще не был создан, то получим данные как список значений
                // и запросим и запомним List токенов, чтобы в дальнейшем использовать его, как КЭШ
                dataSource = clientAccessor.ScadaClient.GetCurrentData(viewInfoCacheModel.DataPoints, true, out var cnlsIdNew);
                viewInfoCacheModel.CnlsId = cnlsIdNew;
            }

            return MergeData(viewInfoCacheModel.DataPoints, dataSource, viewInfoCacheModel.Cnls);
        }

        private Dictionary<string, DataItem> MergeData(int[] query, CnlData[] data, IReadOnlyDictionary<int, ChannelInfo> cnls)
        {
            var result = new Dictionary<string, DataItem>();

            if (query.Length != data.Length)
            {
                // Handle the case where the two arrays are not the same length
                return result;
            }

            PayloadType payloadType = default;

            for (var i = 0; i < query.Length; i++)
            {
                var registerId = query[i];
                var registerData = data[i];

                if (cnls.TryGetValue(registerId, out var point))
                {
                    var dataItem = new DataItem
                    {
                        State = registerData.Stat,
                        Value = CnlDataExtension.Get(registerData, ref payloadType),
                    };

                    result[registerId.ToString()] = dataItem;
                }
            }

            return result;
        }

        private DataMessage CreateDiffMessage(DataMessage? currentData, DataMessage? lastData)
        {
            // Если предыдущих данных нет, возвращаем все текущие данные
            if (lastData == null)
            {
                return currentData;
            }

            var diffMessage = new DataMessage();

            // Проходим по всем текущим данным
            foreach (var kvp in currentData.Data)
            {
                // Если данные с таким ключом есть в предыдущих данных
                if (lastData.Data.ContainsKey(kvp.Key))
                {
                    var lastItem = lastData.Data[kvp.Key];
                    var currentValue = kvp.Value.Value;
                    var lastValue = lastItem.Value;

                    // Сравниваем значения и статусы
                    var valuesEqual = AreValuesEqual(currentValue, lastValue);
                    var statesEqual = kvp.Value.State == lastItem.State;

                    // Если либо значения, либо статусы отличаются, добавляем в DiffMessage
                    if (!valuesEqual || !statesEqual)
                    {
                        diffMessage.Data[kvp.Key] = kvp.Value; // Можно только измененные значения
                    }
                }
                else
                {
                    // Добавляем новые ключи в DiffMessage, так как они не существуют в предыдущих данных
                    diffMessage.Data[kvp.Key] = kvp.Value;
                }
            }
            return diffMessage;
        }

        private bool AreValuesEqual(object currentValue, object lastValue)
        {
            // Handle null values
            if (currentValue == null && lastValue == null)
                return true;
            if (currentValue == null || lastValue == null)
                return false;

            // Convert dynamic values to a common type for comparison
            if (currentValue is string currentString && lastValue is string lastString)
                return currentString == lastString;

            if (currentValue is int currentInt && lastValue is int lastInt)
                return currentInt == lastInt;

            if (currentValue is double currentDouble && lastValue is double lastDouble)
                return Math.Abs(currentDouble - lastDouble) < 1e-9;

            if (currentValue is float currentFloat && lastValue is float lastFloat)
                return Math.Abs(currentFloat - lastFloat) < 1e-9;

            // For other types, use the default equality check
            return currentValue.Equals(lastValue);
        }

        /// <see cref="IDataProvider.OnDataUpdated"/>
        public event EventHandler<DataUpdatedEventArgs>? OnDataUpdated;

        #region Start Method

        /// <see cref="IDataProvider.Start(string)"/>
        public void Start(string viewId)
        {
            if (!_activeTasks.TryAdd(viewId, true))
            {
                return; // Already running
            }

            JobManager.AddJob(
                () =>
                {
                    RefreshData(viewId);
                },
                (s) => s.WithName("Refresh_" + viewId).ToRunNow().AndEvery(_settings.RefreshIntervalMs).Milliseconds()
            );
        }

        public void Stop(string viewId)
        {
            _activeTasks.TryRemove(viewId, out _);
            JobManager.RemoveJob("Refresh_" + viewId);
        }

        #endregion Start Method

        #region Dispose

        /// <see cref="IDataProvider.Dispose()"/>
        public void Dispose()
        {
            try
            {
                _cache.Dispose();
                JobManager.RemoveAllJobs();
            }
            catch (Exception ex)
            {

                _logger.WriteError(ex, "Error on Dispose");
            }
        }

        #endregion Dispose
    }
}
