/*
 * On Start, goes through Settings.Items group by group, in the order in which each Group first
 * appears. For each group it adds a header and then one row per setting, instantiating the prefab
 * that matches the setting's type and passing the setting's attributes to Setup.
 */
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Lists every registered setting under its group's header, each row made from the item prefab of
/// its type.
/// </summary>
public class SettingsPanel : MonoBehaviour
{
	[SerializeField] private Transform content;
	[SerializeField] private TMP_Text groupHeaderPrefab;
	[SerializeField] private IntSettingItem intItemPrefab;
	[SerializeField] private FloatSettingItem floatItemPrefab;
	[SerializeField] private StringSettingItem stringItemPrefab;
	[SerializeField] private BooleanSettingItem booleanItemPrefab;
	[SerializeField] private EnumSettingItem enumItemPrefab;
	[SerializeField] private ActionSettingItem actionItemPrefab;

	private void Start()
	{
		foreach (var group in Settings.Items.GroupBy(i => i.Group))
		{
			Instantiate(groupHeaderPrefab, content).text = group.Key;
			foreach (var attributes in group)
				Instantiate(GetItemPrefab(attributes.Type), content).Setup(attributes);
		}
	}

	/// <summary>
	/// Any type other than the five listed gets the action row prefab.
	/// </summary>
	private SettingItem GetItemPrefab(SettingType type) => type switch
	{
		SettingType.INT => intItemPrefab,
		SettingType.FLOAT => floatItemPrefab,
		SettingType.STRING => stringItemPrefab,
		SettingType.BOOLEAN => booleanItemPrefab,
		SettingType.ENUM => enumItemPrefab,
		_ => actionItemPrefab
	};
}
