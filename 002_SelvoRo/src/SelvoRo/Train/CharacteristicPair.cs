/*
 * Holds one characteristic name and its value as two plain strings.
 */
using UnityEngine;

namespace SelvoRo.Train
{
	[SerializeField]
	public class CharacteristicPair
	{
		public string Characteristic;
		public string Value;

		public CharacteristicPair(string characteristic, string value)
		{
			Characteristic = characteristic;
			Value = value;
		}
	}
}
