/*
 * A serializable language entry holding a language code and two endpoints. The Endpoint getter
 * picks the test endpoint when Debug.isDebugBuild is true (editor and development builds) and the
 * production endpoint otherwise.
 */
using System;
using UnityEngine;

namespace SelvoRo.Localization
{
    [Serializable]
    public class LocalizationItem
    {
        [SerializeField]
        private string code;

        [SerializeField]
        private Endpoint testEndpoint;

        [SerializeField]
        private Endpoint productionEndpoint;

        public string Code => code;
        public Endpoint Endpoint => Debug.isDebugBuild ? testEndpoint : productionEndpoint;
    }
    
}
