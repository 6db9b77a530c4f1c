/*
 * Keeps a catalogue of prefabs keyed by their GameObject name, built once in Awake from the
 * serialized cItems list. It is reached through the static main set in Awake. The GetItem
 * overloads instantiate a copy by key. The position and rotation variants chain down to the plain
 * overload and reuse the zObj field to hold the new object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
    public class ContentAssistant : MonoBehaviour
    {
        [Serializable]
        public struct ContentAssistantItem
        {
            public GameObject item;
            /// <summary>
            /// Kept alongside the prefab, but Awake registers items by prefab name only.
            /// </summary>
            public string category;
        }

        public static ContentAssistant main;
        private Dictionary<string, GameObject> content = new Dictionary<string, GameObject>();
        public List<ContentAssistantItem> cItems;
        private Transform front;
        private Transform quarantine;
        private GameObject zObj;

        private void Awake()
        {
            main = this;
            content.Clear();
            foreach (ContentAssistantItem cItem in cItems)
            {
                // Dictionary.Add throws if two catalogued prefabs share a name.
                content.Add(cItem.item.name, cItem.item);
            }
        }

        public T GetItem<T>(string key) where T : Component
        {
            // An unknown key throws KeyNotFoundException. If the prefab lacks T, this returns
            // null, but the instance has still been created.
            return UnityEngine.Object.Instantiate(content[key]).GetComponent<T>();
        }

        public GameObject GetItem(string key)
        {
            return UnityEngine.Object.Instantiate(content[key]);
        }

        public T GetItem<T>(string key, Vector3 position) where T : Component
        {
            zObj = GetItem(key);
            zObj.transform.position = position;
            return zObj.GetComponent<T>();
        }

        public GameObject GetItem(string key, Vector3 position)
        {
            zObj = GetItem(key);
            zObj.transform.position = position;
            return zObj;
        }

        public GameObject GetItem(string key, Vector3 position, Quaternion rotation)
        {
            zObj = GetItem(key, position);
            zObj.transform.rotation = rotation;
            return zObj;
        }
    }
}
