/*
 * Serializable pairing of a Mode with scene objects, so a whole group is shown or hidden together.
 */
using UnityEngine;

namespace School
{
    [System.Serializable]
    internal class SchoolType
    {
        public Mode mode;
        public GameObject[] objects;

        public void SetActive(bool flag)
        {
            foreach (var obj in objects)
            {
                obj.SetActive(flag);
            }
        }
    }
}
