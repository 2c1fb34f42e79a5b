using System.Collections.Generic;
using System.Linq;

namespace Jp.Zendebex.Client.Core.Model
{
    /// <summary>
    /// Base of the models; lists are exposed to XmlSerializer as arrays through these helpers.
    /// </summary>
    public abstract class Model
    {
        protected static ItemType[] ArrayFromList<ItemType>(IList<ItemType> list)
        {
            return list == null ? null : list.ToArray();
        }

        protected static IList<ItemType> ListFromArray<ItemType>(ItemType[] array)
        {
            return array == null ? null : new List<ItemType>(array);
        }
    }
}
