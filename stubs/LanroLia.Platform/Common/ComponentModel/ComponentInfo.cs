// Stand-in for the vendor platform: identity of a plug-in or provider.
namespace LanroLia.Common.ComponentModel
{
    /// <summary>Identity of a platform component.</summary>
    public class ComponentInfo
    {
        public ComponentInfo(string uid, string name, string description)
            : this(uid, null, name, description, false)
        {
        }

        public ComponentInfo(string uid, string type, string name, string description, bool isSingleton)
        {
            Uid = new ComponentUid(uid);
            Type = type;
            Name = name;
            Description = description;
            IsSingleton = isSingleton;
        }

        public ComponentUid Uid { get; }
        public string Type { get; }
        public string Name { get; }
        public string Description { get; }
        public bool IsSingleton { get; }
    }

    /// <summary>Unique identifier of a component.</summary>
    public class ComponentUid
    {
        public ComponentUid(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public override string ToString() => Value;
    }
}
