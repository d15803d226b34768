// Stand-in for the vendor platform: base class of the platform's data transfer objects.
namespace LanroLia.DTO
{
    /// <summary>Base class of every data transfer object.</summary>
    public abstract class DtoBase
    {
        /// <summary>Returns a shallow copy of the object.</summary>
        public object Clone() => MemberwiseClone();
    }

    /// <summary>A list of data transfer objects.</summary>
    public class DtoList<T> : DtoBase
    {
        public IEnumerable<T> Items { get; set; } = new List<T>();
    }
}
