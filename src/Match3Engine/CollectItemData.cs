/*
 * A piece that reached a goal: its goal id, the object it came from and where, and a maker for the
 * picture that flies to the goal panel.
 */
using System;
using UnityEngine;

namespace Match3Engine
{
    public class CollectItemData
    {
        public int id;
        public Transform item;
        public Vector3 bornPos;
        public Func<GameObject> objGenerator;
    }
}
