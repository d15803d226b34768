// Stand-in for the vendor platform: base class for lazily created singletons.
namespace LanroLia.Utils
{
    /// <summary>Base class giving a type a single, lazily created, thread-safe instance.</summary>
    public abstract class Singleton<T> where T : class
    {
        private static readonly Lazy<T> _instance =
            new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), true), LazyThreadSafetyMode.ExecutionAndPublication);

        /// <summary>The single instance of <typeparamref name="T"/>.</summary>
        public static T Instance => _instance.Value;
    }
}
