// Stand-in for the Malee reorderable list editor extension: [Reorderable], which only changes how the editor draws a list.
namespace Malee
{
    public class ReorderableAttribute : UnityEngine.PropertyAttribute
    {
    }
}
