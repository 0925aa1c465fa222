/*
 * Unity asset holding an inspector-serialized array of T, exposed read-only through Items.
 */
using UnityEngine;

namespace SelvoRo.Common
{
    public class BaseRepository<T> : ScriptableObject
    {
        [SerializeField]
        private T[] items;

        public T[] Items => items;
    }
}
