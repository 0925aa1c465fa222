using SelvoRo.Curtains;
using SelvoRo.Location;
using SelvoRo.Maps;
using SelvoRo.PopupText;
using TMPro;
using UnityEngine;
using Zenject;

public class Map : MonoBehaviour
{

}
