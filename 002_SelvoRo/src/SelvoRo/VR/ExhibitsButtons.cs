/*
 * Serializable record holding one id, read from the JSON "id" field.
 */
using System;
using SelvoRo.Exhibits;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SelvoRo.VR
{
    [Serializable]
    public class ExhibitsButtons
    {
        [Newtonsoft.Json.JsonProperty("id")] public string Id;
    }
    
}
