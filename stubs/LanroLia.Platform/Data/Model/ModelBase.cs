// Stand-in for the vendor platform: base classes of the REST models.
namespace LanroLia.Common.Data.Model
{
    /// <summary>Base class of every model the REST layer returns.</summary>
    public abstract class ModelBase
    {
    }

    /// <summary>A single model object.</summary>
    public abstract class ModelObject : ModelBase
    {
    }

    /// <summary>A list of models.</summary>
    public class ModelCollection<T> : ModelBase
    {
        public ModelCollection()
        {
            Members = new List<T>();
        }

        /// <summary>The items of the collection.</summary>
        public List<T> Members { get; set; }
    }
}
