/*
 * Exposes the Camera on the same GameObject, looked up on first access and cached until it becomes
 * null.
 */
using DG.Tweening;
using SelvoRo.Exhibits;
using SelvoRo.Localization;
using SelvoRo.Utils;
using UnityEngine;
using UnityEngine.UI;
using SelvoRo.Content;
using SelvoRo.Desktop;
using Zenject;
using UnityEngine.Events;
using SelvoRo.VR;
using SelvoRo.Maps;
using SelvoRo.Excursions;
using TMPro;

namespace SelvoRo.UI
{
	public class UICamera : MonoBehaviour
	{
		private Camera cam;

		public Camera Camera { get { 
				if(cam == null)
				{
					cam = GetComponent<Camera>();
				}
				return cam;
			} }
	}
}
