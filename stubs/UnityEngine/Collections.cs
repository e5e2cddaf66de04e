// Stand-in for Unity.Collections: NativeArray is a plain managed array here.
namespace Unity.Collections
{
    public enum Allocator { Invalid = 0, None = 1, Temp = 2, TempJob = 3, Persistent = 4 }

    public struct NativeArray<T> where T : struct
    {
        readonly T[] m_Array;
        public NativeArray(T[] array, Allocator allocator) { m_Array = (T[])array.Clone(); }
        public int Length => m_Array?.Length ?? 0;
        public T this[int index] => m_Array[index];
    }
}
