// Stand-in for the Malee reorderable list editor extension: ReorderableArray<T>, here a plain list.
using System.Collections.Generic;

namespace Malee
{
    public class ReorderableArray<T> : List<T>
    {
    }
}
