// Stand-in for Sitecore CMS (Sitecore.Kernel): item and template IDs.
using System;
using Sitecore.Data;

namespace Sitecore.Data
{
    public class ID
    {
        public static readonly ID Null = new ID(Guid.Empty);

        public ID(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }

        public bool IsNull => Guid == Guid.Empty;

        public Guid ToGuid() => Guid;

        public static ID Parse(string value) => new ID(Guid.Parse(value));

        public static bool TryParse(string value, out ID result)
        {
            Guid guid;
            var ok = Guid.TryParse(value ?? string.Empty, out guid);
            result = ok ? new ID(guid) : Null;
            return ok;
        }

        public override string ToString() => Guid.ToString("B").ToUpperInvariant();

        public override bool Equals(object obj) => (obj as ID)?.Guid == Guid;

        public override int GetHashCode() => Guid.GetHashCode();

        public static bool operator ==(ID left, ID right) => ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);

        public static bool operator !=(ID left, ID right) => !(left == right);
    }

    public class TemplateID
    {
        public TemplateID(ID id)
        {
            ID = id;
        }

        public ID ID { get; }

        public override string ToString() => ID.ToString();

        public static implicit operator ID(TemplateID templateId) => templateId?.ID;
    }

    public static class ShortID
    {
        public static string Encode(Guid guid) => guid.ToString("N").ToUpperInvariant();
    }

    public class Version
    {
        internal Version(int number)
        {
            Number = number;
        }

        public int Number { get; }
    }
}

namespace Sitecore.Common
{
    public static class GuidExtensions
    {
        public static ID ToID(this Guid guid) => new ID(guid);
    }
}
