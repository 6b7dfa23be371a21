using UnityEngine;

using System.Collections.Generic;

[System.Serializable]
public class SceneGroup : ScriptableObject
{
	public Scene[]		m_scenes;
	public int			m_maxPieces;
	public int			m_maxSections;

    /// <summary>
    /// Remove any worlds not in the provided array
    /// </summary>
    /// <param name="lWorldsToRemove"></param>
    public void SetEnabledWorlds(WorldsEnum[] lWorldsToRemove)
    {
        List<Scene> tempScenes = new List<Scene>();
        

        //for each scenes that we have
        foreach (Scene a_scene in m_scenes)
        {
            //loop through to search if it should be removed or not
            bool eFound = false;
            foreach(WorldsEnum a_worldType in lWorldsToRemove)
            {
                if(a_worldType == a_scene.m_WorldType)
                {
                    eFound = true;
                    break;
                }
            }

            if(eFound)
            {
                tempScenes.Add(a_scene);
            }

        }

        m_scenes = tempScenes.ToArray();
    }

}
