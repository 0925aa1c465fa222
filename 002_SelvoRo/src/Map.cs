/*
 * Declares Map, a MonoBehaviour component with no members of its own.
 */
using SelvoRo.Location;
using SelvoRo.Maps;
using TMPro;
using UnityEngine;
using Zenject;

public class Map : MonoBehaviour
{

}
