/*
 * Builds paths for pre-cached text files grouped by client build type and loads them as TextAsset
 * through Resources.Load. The overloads without a build type take it from
 * NetworkInitialiser.ClientBuildType. A lazily created shared instance is exposed through
 * Instance.
 */
using UnityEngine;
using Network;

public class CacheManager
{
	static CacheManager _Instance;

	public string[] clientBuildTypes=new []{ "Unity5" };

	public static CacheManager Instance{
		get{
			if(_Instance==null){
				_Instance=new CacheManager();
			}
			return _Instance;
		}
	}

	public CacheManager ()
	{
	}

	public UnityEngine.TextAsset LoadCachedFile(string fileName)
	{
		return (TextAsset)Resources.Load(GetFileResourcePath(NetworkInitialiser.ClientBuildType,fileName));
	}	

	public UnityEngine.TextAsset LoadCachedFile(string clientBuildType,string fileName)
	{
		return (TextAsset)Resources.Load(GetFileResourcePath(clientBuildType,fileName));
	}
		
	public string GetFileResourcePath(string fileName)
	{
		return GetFileResourcePath(NetworkInitialiser.ClientBuildType,fileName);
	}	

	public string GetFileResourcePath(string clientBuildType,string fileName)
	{
		return @"PreCache/"+clientBuildType+"/" + fileName;
	}
		
	public string GetFileDataPath(string fileName)
	{
		return GetFileDataPath(NetworkInitialiser.ClientBuildType,fileName);
	}	
	
	public string GetFileDataPath(string clientBuildType,string fileName)
	{
		// For build type Unity5 and file a.txt this yields dataPath +
		// /PreCached/Resources/PreCache/Unity5/a.txt.
		return Application.dataPath + "/PreCached/Resources/"+GetFileResourcePath(clientBuildType,fileName);
	}
}
