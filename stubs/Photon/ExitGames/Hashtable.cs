// Stand-in for ExitGames.Client.Photon.Hashtable (Photon's property table).
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// A dictionary of keys to values whose indexer returns null for a missing key.
    /// </summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { return TryGetValue(key, out object value) ? value : null; }
            set { base[key] = value; }
        }
    }
}
