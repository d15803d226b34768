// Stand-in for the vendor platform: stub data for data services that run without the plug-in.
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LanroLia.Common.InterfaceProvider.Rest.DataServices.Stub
{
    /// <summary>Keeps stub data by key.</summary>
    public interface IStubDataProvider
    {
        void SaveData(string key, object data);

        /// <summary>The data under the key as <typeparamref name="T"/>, or the default value when there is none.</summary>
        T GetData<T>(string key);
    }

    /// <summary>
    /// Reads stub data from StubData/&lt;key&gt;.json under the application's base directory;
    /// saved data is kept in memory and takes precedence over the files.
    /// </summary>
    public class FileStubDataProvider : IStubDataProvider
    {
        private static readonly JsonSerializerOptions _jsonOptions = CreateJsonOptions();

        private readonly string _directory;
        private readonly ConcurrentDictionary<string, object> _saved = new(StringComparer.OrdinalIgnoreCase);

        public FileStubDataProvider()
        {
            _directory = Path.Combine(AppContext.BaseDirectory, "StubData");
        }

        public void SaveData(string key, object data)
        {
            _saved[key] = data;
        }

        public T GetData<T>(string key)
        {
            if (_saved.TryGetValue(key, out var saved))
            {
                if (saved == null)
                {
                    return default;
                }

                var json = JsonSerializer.Serialize(saved, saved.GetType(), _jsonOptions);
                return JsonSerializer.Deserialize<T>(json, _jsonOptions);
            }

            var path = Path.Combine(_directory, key + ".json");
            if (!File.Exists(path))
            {
                return default;
            }

            using var stream = File.OpenRead(path);
            return JsonSerializer.Deserialize<T>(stream, _jsonOptions);
        }

        private static JsonSerializerOptions CreateJsonOptions()
        {
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            options.Converters.Add(new JsonStringEnumConverter());
            return options;
        }
    }

    /// <summary>Base class of data services that serve stub data.</summary>
    public abstract class StubDataService : DataServiceBase
    {
        /// <summary>Both arguments may be null; without a provider a file-based one is used.</summary>
        protected StubDataService(IPlatform platform, IStubDataProvider dataProvider)
        {
            Platform = platform;
            DataProvider = dataProvider ?? new FileStubDataProvider();
        }

        protected IPlatform Platform { get; }

        protected IStubDataProvider DataProvider { get; }

        protected T GetDataItem<T>(string key)
        {
            return DataProvider.GetData<T>(key);
        }

        /// <summary>The list under the key; empty when there is none.</summary>
        protected List<T> GetDataItems<T>(string key)
        {
            return DataProvider.GetData<List<T>>(key) ?? new List<T>();
        }
    }
}
