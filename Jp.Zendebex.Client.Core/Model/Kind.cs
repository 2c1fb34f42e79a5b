using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Jp.Zendebex.Client.Core.Model
{
    /// <summary>
    /// A closed set of named instances, compared by reference and written by name.
    /// </summary>
    public abstract class Kind<KindType> where KindType : Kind<KindType>
    {
        private static readonly IList<KindType> _values = new List<KindType>();
        private readonly string _name;

        protected Kind(string name)
        {
            _name = name;
            _values.Add((KindType) this);
        }

        public string Name
        {
            get { return _name; }
        }

        public static IList<KindType> Values
        {
            get
            {
                // The instances are static fields of the subclass, so its type initializer must
                // have run before the list is read.
                RuntimeHelpers.RunClassConstructor(typeof(KindType).TypeHandle);
                return _values;
            }
        }

        /// <summary>
        /// Returns null for a null or unknown name.
        /// </summary>
        public static KindType FromName(string name)
        {
            if (name == null) return null;
            foreach (var kind in Values)
            {
                if (kind.Name == name) return kind;
            }
            return null;
        }

        public static string NameOf(KindType kind)
        {
            return kind == null ? null : kind.Name;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
