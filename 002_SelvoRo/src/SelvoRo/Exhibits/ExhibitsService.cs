/*
 * Fetches exhibits from the content service and caches them in a dictionary keyed by id. The list
 * endpoint fills short entries first. UpdateExhibitsFullInfo then requests each known id and
 * upgrades its Exhibit, so it covers only ids already loaded. The service also tracks the current
 * exhibit by id.
 */
using System.Linq;
using System.Threading.Tasks;
using SelvoRo.Content;
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenject;

namespace SelvoRo.Exhibits
{
	public class ExhibitsService
	{
		private const string ENDPOINT_EXHIBITS = "/exhibit";
		private const string ENDPOINT_EXHIBIT_GROUPS = "/exhibit_group";

		public Exhibit CurrentExhibit
		{
			get
			{
				if (CurrentExhibitId != -1)
				{
					// Throws if the id was set to one not in the dictionary, for example after
					// UpdateExhibitsShortInfo refilled it without that id.
					return exhibits[CurrentExhibitId];
				}

				return null;
			}
		}

		public int CurrentExhibitId
		{
			get;
			private set;
		} = -1;

		public IReadOnlyDictionary<int, Exhibit> Exhibits => exhibits;
		/// <summary>
		/// Null until the list has been fetched once.
		/// </summary>
		public IReadOnlyList<ExhibitInfoShort> ShortExhibits => exhibitInfoShort;

		[Inject] private ContentService contentService;

		private ExhibitInfoShort[] exhibitInfoShort;
		private ExhibitGroup[] exhibitGroups;
		private readonly Dictionary<int, Exhibit> exhibits = new Dictionary<int, Exhibit>();

		public async Task UpdateExhibitsShortInfo()
		{
			// Clearing first drops every cached Exhibit, including any full info, along with ids
			// missing from the new list.
			exhibits.Clear();
			
			var train = await contentService.Get<ExhibitInfoShort[]>(ENDPOINT_EXHIBITS);
			foreach (var trainInfo in train)
			{
				exhibits[trainInfo.Id] = new Exhibit(trainInfo);
			}

			exhibitInfoShort = train.ToArray();
		}

		public async Task<ExhibitInfoShort[]> GetExhibitInfos()
		{
			// Returns the cached array once loaded, without a request; unlike
			// UpdateExhibitsShortInfo, it does not clear the dictionary.
			if (exhibitInfoShort != null)
			{
				return exhibitInfoShort;
			}

			var train = await contentService.Get<ExhibitInfoShort[]>(ENDPOINT_EXHIBITS);
			foreach (var trainInfo in train)
			{
				exhibits[trainInfo.Id] = new Exhibit(trainInfo);
			}

			exhibitInfoShort = train.ToArray();
			return exhibitInfoShort;
		}

		public async Task<ExhibitGroup[]> GetExhibitGroups(bool forceUpdate = false)
		{
			if (exhibitGroups != null && !forceUpdate)
			{
				return exhibitGroups;
			}

			exhibitGroups = await contentService.Get<ExhibitGroup[]>(ENDPOINT_EXHIBIT_GROUPS);
			return exhibitGroups;
		}

		public async Task UpdateExhibitsFullInfo()
		{
			List<Task> requests = new List<Task>();
			
			foreach (var trainId in exhibits.Keys)
			{
				requests.Add(GetAndCache(trainId));
			}

			// The requests run together; GetAndCache logs any that fails, so WhenAll still
			// completes and the others are cached.
			await Task.WhenAll(requests);
		}
		
		private async Task GetAndCache(int exhibit_id)
		{
			try
			{
				var exhibitInfo = await contentService.Get<ExhibitInfo>(string.Format("{0}/{1}", ENDPOINT_EXHIBITS, exhibit_id));
				CacheExhibitByInfo(exhibitInfo);
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
			}
		}
		
		public Exhibit GetExhibitById(int id)
		{
			return exhibits[id];
		}

		public void SetCurrentTrainInfo(ExhibitInfoShort exhibitInfo)
		{
			CurrentExhibitId = exhibitInfo.Id;
		}

		public void SetCurrentTrainInfoById(int exhibitId)
		{
			CurrentExhibitId = exhibitId;
		}

		private void CacheExhibitByInfo(ExhibitInfo exhibitInfo)
		{
			if (!exhibits.ContainsKey(exhibitInfo.Id))
			{
				exhibits[exhibitInfo.Id] = new Exhibit(exhibitInfo);
				return;
			}

			// An exhibit that already holds full info is left as it is.
			if (!exhibits[exhibitInfo.Id].UpdatedWithFullInfo)
			{
				exhibits[exhibitInfo.Id].UpdateInfo(exhibitInfo);
			}
		}
	}
}
