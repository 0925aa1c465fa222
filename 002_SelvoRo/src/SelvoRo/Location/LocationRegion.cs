/*
 * Serializable description of a map region. MapsService uses Id as the cache key and MapResource
 * as the resource name it loads.
 */
using System;

namespace SelvoRo.Location
{
    [Serializable]
    public class LocationRegion
    {
	    public int Id;
	    public string MapResource;
    }
}
