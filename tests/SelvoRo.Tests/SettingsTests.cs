/*
 * Checks settings storage at two levels. The first test covers PlayerPrefsExt, which reads and
 * writes PlayerPrefs with the setting type choosing the form. The second covers the Settings
 * registry, which gives a registered setting its default until a value is stored, then reports
 * each change to listeners. Every key starts with a random prefix made once per run, so values
 * left by earlier runs cannot affect the results.
 */
using System;
using UnityEngine;
using Xunit;

public class SettingsTests
{
	/// <summary>
	/// The "N" format gives 32 hex digits and no hyphens, so each run writes fresh keys.
	/// </summary>
	private static readonly string Id = Guid.NewGuid().ToString("N");

	static SettingsTests()
	{
		// Runs once before any test and points persistent storage at a folder beside the test
		// binaries, creating the folder first.
		Application.persistentDataPath = System.IO.Path.Combine(AppContext.BaseDirectory, "settings-tests");
		System.IO.Directory.CreateDirectory(Application.persistentDataPath);
	}

	[Fact]
	public void PlayerPrefsExtRoundTripsEveryType()
	{
		PlayerPrefsExt.Set(SettingType.FLOAT, Id + "f", 2.5f);
		PlayerPrefsExt.Set(SettingType.INT, Id + "i", 42);
		PlayerPrefsExt.Set(SettingType.ENUM, Id + "e", 3);
		PlayerPrefsExt.Set(SettingType.STRING, Id + "s", "текст");
		PlayerPrefsExt.Set(SettingType.BOOLEAN, Id + "b", true);
		Assert.Equal(2.5f, PlayerPrefsExt.Get(SettingType.FLOAT, Id + "f"));
		Assert.Equal(42, PlayerPrefsExt.Get(SettingType.INT, Id + "i"));
		Assert.Equal(3, PlayerPrefsExt.Get(SettingType.ENUM, Id + "e"));
		Assert.Equal("текст", PlayerPrefsExt.Get(SettingType.STRING, Id + "s"));
		Assert.Equal(true, PlayerPrefsExt.Get(SettingType.BOOLEAN, Id + "b"));
		// The raw PlayerPrefs read shows a boolean is kept as an int, 1 for true.
		Assert.Equal(1, PlayerPrefs.GetInt(Id + "b"));
		// ACTION has no stored form, so reading it is rejected rather than returning a default.
		Assert.Throws<ArgumentException>(() => PlayerPrefsExt.Get(SettingType.ACTION, Id + "a"));
	}

	[Fact]
	public void SettingsKeepDefaultsStoredValuesAndTellListeners()
	{
		var name = Id + "swipe";
		var setting = new IntSettingAttributes(name, verboseName: "Свайп", group: "g", hint: "", defaultValue: 7);
		Settings.RegisterSetting(setting);
		Assert.Equal(7, Settings.Get<int>(name));

		object heard = null;
		// The listener gets the new value as an object, here a boxed int 3, which is why heard is
		// compared with 3.
		Settings.AddListener(name, (_, value) => heard = value);
		setting.SetValue(3);
		Assert.Equal(3, heard);
		Assert.Equal(3, Settings.Get<int>(name));

		// Registered again, as on the next start: the stored value wins over the default.
		Assert.Equal(3, new IntSettingAttributes(name, "Свайп", "g", "", 7).GetValue<int>());
	}
}
