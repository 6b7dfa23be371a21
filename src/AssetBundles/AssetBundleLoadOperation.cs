/*
 * Base types for asset bundle load operations that a coroutine can yield on. MoveNext returns true
 * until IsDone does, so the yielding coroutine resumes only after the subclass reports completion.
 * The simulation variant is done at once and hands back the object it was built with. The manifest
 * variant runs the inherited load and then stores the manifest on AssetBundleManager.
 */
using System.Collections;
using UnityEngine;

namespace AssetBundles
{
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public abstract bool Update();

		public abstract bool IsDone();

#region implemented abstract members of IEnumerator

		public object Current
		{
			get
			{
				return null;
			}
		}

		public bool MoveNext()
		{
			// Subclasses control how long a coroutine waits only through IsDone; Update is not
			// called here.
			return !IsDone ();
		}
		
		public void Reset()
		{

		}
		
#endregion
	}

	public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		public abstract T GetAsset<T>() where T : UnityEngine.Object;
	}

	public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
	{
		Object m_SimulatedObject;

		public AssetBundleLoadAssetOperationSimulation (Object simulatedObject)
		{
			m_SimulatedObject = simulatedObject;
		}

		public override T GetAsset<T>()
		{
			// Returns null when the simulated object is not a T.
			return m_SimulatedObject as T;
		}

		public override bool Update()
		{
			return false;
		}

		public override bool IsDone()
		{
			return true;
		}
	}

	public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
	{
		public AssetBundleLoadManifestOperation (string bundleName, string assetName, System.Type type)
			: base(bundleName, assetName, type)
		{
		}

		public override bool Update()
		{
			base.Update();

			// Once the inherited request is done, the manifest is published and false is returned,
			// which tells the caller to stop updating.
			if (m_Request != null && m_Request.isDone)
			{
				AssetBundleManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest>();
				return false;
			}
			else
				return true;
		}
	}
}
