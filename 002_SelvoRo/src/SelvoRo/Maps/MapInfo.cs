/*
 * Serializable data for one map object; matching Id and Type identify it during selection.
 */
using System;
using UnityEngine;

namespace SelvoRo.Maps
{
    [Serializable]
    public class MapInfo
    {
        public int Id;
        public MapObjectType Type;
        public int Vertex;
        [HideInInspector] public string LabelName;
        [HideInInspector] public string Description;
    }
}
