/*
 * Serializable scene reference. Only the stored name is read at runtime, and the implicit
 * conversion lets a SceneField be passed wherever a scene-name string is expected.
 */
using UnityEngine;

namespace Game
{
    [System.Serializable]
    public class SceneField
    {
        [SerializeField]
        private Object m_SceneAsset;
        [SerializeField]
        private string m_SceneName = "";
 
        public string SceneName
        {
            get { return m_SceneName; }
        }
 
        // makes it work with the existing Unity methods (LoadLevel/LoadScene)
        public static implicit operator string(SceneField sceneField)
        {
            return sceneField.SceneName;
        }
    }
}
