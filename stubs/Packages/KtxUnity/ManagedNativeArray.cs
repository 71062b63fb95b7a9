// Stand-in of KtxUnity's ManagedNativeArray: a NativeArray view of a managed byte array.
using System;
using Unity.Collections;

namespace KtxUnity
{
    public class ManagedNativeArray : IDisposable
    {
        public NativeArray<byte> nativeArray;

        public ManagedNativeArray(byte[] data)
        {
            // Copies the bytes; KtxUnity pins the array instead.
            nativeArray = new NativeArray<byte>(data, Allocator.None);
        }

        public void Dispose()
        {
            nativeArray.Dispose();
        }
    }
}
