/*
 * Asset pairing string keys with GameObjects through an array of serializable CustomTextMesh
 * entries.
 */
using SubjectNerd.Utilities;
using UnityEngine;
namespace Game
{
    [CreateAssetMenu(fileName = "Data", menuName = "Data/MeshFont", order = 1)]
    internal class MeshRendererFont : ScriptableObject
    {
        [SerializeField] public CustomTextMesh[] textMeshes;
    }
    [System.Serializable]
    internal class CustomTextMesh
    {
        public string key;
        public GameObject value;
    }
}
