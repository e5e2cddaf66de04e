// Stand-in for Unity.Collections: NativeArray over a plain managed array; nothing here creates one, so it is empty.
namespace Unity.Collections
{
    public struct NativeArray<T> where T : struct
    {
        readonly T[] m_Array;
        public int Length => m_Array?.Length ?? 0;
        public T this[int index] => m_Array[index];
    }
}
