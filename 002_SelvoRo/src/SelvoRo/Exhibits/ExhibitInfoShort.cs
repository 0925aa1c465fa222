/*
 * JSON model of one entry in the exhibit list; ExhibitsService builds a short Exhibit from its Id,
 * Name and Type.
 */
using System;
using Newtonsoft.Json;

namespace SelvoRo.Exhibits
{
	[Serializable]
	public class ExhibitInfoShort
	{
		[JsonProperty("id")] public int Id;
		[JsonProperty("name")] public string Name;
		[JsonProperty("name_search")] public string NameSearch;
		[JsonProperty("type")] public string Type;
		[JsonProperty("exhibit_group_id")] public string GroupId;
		[JsonProperty("icon")] public string Icon;
	}
}
