/*
 * JSON model of an exhibit group, holding its string id and name.
 */
using Newtonsoft.Json;

namespace SelvoRo.Exhibits
{
	public class ExhibitGroup
	{
		[JsonProperty("id")] public string Id;
		[JsonProperty("name")] public string Name;
	}
}
