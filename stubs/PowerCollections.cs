// Stand-in for Wintellect.PowerCollections (not served by any registry): Set<T> is a HashSet<T>.
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
    public class Set<T> : HashSet<T>
    {
    }
}
