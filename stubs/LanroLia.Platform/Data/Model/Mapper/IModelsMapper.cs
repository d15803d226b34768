// Stand-in for the vendor platform: maps platform objects to REST models.
namespace LanroLia.Common.Data.Model.Mapper
{
    /// <summary>Maps objects to models.</summary>
    public interface IModelsMapper
    {
        /// <summary>Maps the source to <typeparamref name="T"/>; null gives the default value.</summary>
        T Map<T>(object source);

        /// <summary>Maps every item of the source to <typeparamref name="T"/>.</summary>
        IEnumerable<T> MapItems<T>(System.Collections.IEnumerable source);
    }
}
