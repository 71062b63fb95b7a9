// Stand-in of Unity's Addressables package (AssetReference, AsyncOperationHandle): an address is a Resources path.
using System;
using System.Collections;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public partial class AssetReference
    {
        [SerializeField]
        private string m_AssetGUID;

        public AssetReference(string guid)
        {
            m_AssetGUID = guid;
        }

        /// <summary>Loads the asset at the address through Resources; the handle is done at once.</summary>
        public ResourceManagement.AsyncOperations.AsyncOperationHandle<TObject> LoadAssetAsync<TObject>()
        {
            object asset = Resources.Load(m_AssetGUID);
            return new ResourceManagement.AsyncOperations.AsyncOperationHandle<TObject>(asset is TObject result ? result : default);
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        private readonly TObject m_Result;

        internal AsyncOperationHandle(TObject result)
        {
            m_Result = result;
        }

        public TObject Result => m_Result;

        public bool IsDone => true;

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext() => !IsDone;

        void IEnumerator.Reset()
        {
        }
    }
}
