/*
 * Looks up the details of a region, meaning its graph, by passing the region id to
 * LocalStorageService's asynchronous loader and returning that result unchanged.
 */
using System.Threading.Tasks;
using SelvoRo.Common;
using UnityEngine;
using Newtonsoft.Json;

namespace SelvoRo.Location
{
    public class LocationService
    {
        private readonly LocalStorageService localStorage;

        public LocationService(LocalStorageService localStorage)
        {
	        this.localStorage = localStorage;
        }

        public async Task<LocationRegionDetails> GetLocationRegionDetails(int regionId)
        {
            return await localStorage.LoadLocationRegionDetails(regionId);
        }
    }
}
