// Stand-in for the Unity engine: UnityEngine.IExposedPropertyTable.
namespace UnityEngine
{
    public interface IExposedPropertyTable
    {
        Object GetReferenceValue(PropertyName id, out bool idValid);
    }
}
