/*
 * Serializable MultiDimensionalArray of InterfaceUnit; InterfaceBookController keeps one per book
 * and reads its elements.
 */
using EduUtils.Common;

[System.Serializable]
public class InterfaceUnitMultidimensionalArray : MultiDimensionalArray<InterfaceUnit>
{
    public InterfaceUnitMultidimensionalArray(int size) : base(size) { }
}
