/*
 * Serializable container for the navigation Graph of one region, as loaded by LocationService.
 */
using System;
using UnityEngine;

namespace SelvoRo.Location
{
    [Serializable]
    public class LocationRegionDetails
    {
	    public Graph LocationGraph;
    }
}
