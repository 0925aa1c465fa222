/*
 * Serializable record of a train: a name, a Pov position and a rails distance.
 */
using UnityEngine;

[System.Serializable]
public struct TrainAdditionalData
{
  public string Name;
  public Vector3 Pov;
  public float RailsDistance;
}
