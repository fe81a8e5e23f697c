/*
 * Checks three sources of settings: AppSettings values read from the test run's config file, a
 * Config object saved to a temporary file and loaded back, and a Language built from a sectioned
 * text file with a separate help file. The two tests that write to disk use fresh GUID-named
 * temporary paths and delete them at the end.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using Xunit;

public class SettingsTests
{
	[Fact]
	public void AppSettingsTakesItsValuesFromTheConfigFile()
	{
		Assert.Equal(11f, AppSettings.MenuItemsFont.Size);
		Assert.Equal(FontStyle.Bold, AppSettings.MenuItemsFont.Style);
		Assert.Equal(Color.FromArgb(255, 128, 0).ToArgb(), AppSettings.TimerBackColor.ToArgb());
		Assert.Equal(new Size(640, 480), AppSettings.FullImageSizeAll);
		Assert.True(AppSettings.ShowNewItems);
		Assert.Equal(0.5f, AppSettings.CellsFontPart);
		Assert.Equal(35, AppSettings.StartCellSize); // a bad value keeps the default
		Assert.False(AppSettings.ShowPlayedCount == false); // no key: the default
	}

	[Fact]
	public void ConfigKeepsItsValuesInItsFile()
	{
		Config config = Config.GetConfig();
		string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cfg");
		Guid player = Guid.NewGuid();
		config.Language = "Internal";
		config.Player = player;
		config.GameLocation = new Point(12, 34);
		config.GameLayout = GameLayout.Extended;
		config.GameGradColor = Color.Tomato;
		config.SaveDate = new DateTime(2026, 1, 2);
		config.ShowCount = false;
		config.CellBasic = 31;
		config.Save(path);

		// The fields are changed before loading, so the asserts below pass only if Load restores
		// them from the file.
		config.Player = Guid.Empty;
		config.GameLocation = Point.Empty;
		config.GameLayout = GameLayout.Basic;
		config.GameGradColor = Color.Gainsboro;
		config.ShowCount = true;
		config.CellBasic = 35;
		Assert.True(config.Load(path));
		Assert.Equal(player, config.Player);
		Assert.Equal(new Point(12, 34), config.GameLocation);
		Assert.Equal(GameLayout.Extended, config.GameLayout);
		Assert.Equal(Color.Tomato.ToArgb(), config.GameGradColor.ToArgb());
		Assert.Equal(new DateTime(2026, 1, 2), config.SaveDate);
		Assert.False(config.ShowCount);
		Assert.Equal(31, config.CellBasic);

		// A one-byte file makes Load report failure by returning false, without throwing.
		File.WriteAllBytes(path, new byte[] { 1 }); // another version: not read
		Assert.False(config.Load(path));
		File.Delete(path);
	}

	[Fact]
	public void ALanguageFileGivesItsNameAndTexts()
	{
		string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		Directory.CreateDirectory(folder);
		string path = Path.Combine(folder, "Deutsch.lng");
		// The text is written with a UTF-8 byte order mark. It mixes a full-line comment, a
		// trailing comment after ';', spaces around '=' and an escaped newline, so the parser must
		// strip or translate each of them.
		File.WriteAllText(path,
			"; a comment\n[Language]\nName = Deutsch\n[Labels]\nGames = Spiele... ; more comment\nExit = Ende\n" +
			"[HelpText]\n$File = Hilfe.txt\n[Messages]\nPassword = Falsches\\nKennwort\n", new System.Text.UTF8Encoding(true));
		File.WriteAllText(Path.Combine(folder, "Hilfe.txt"), "Zeile 1\nZeile 2");

		var language = new Language(path);
		Assert.Equal("Deutsch", language.Name);
		// Sections come back in the order they appear in the file.
		Assert.Equal(new ArrayList { "Language", "Labels", "HelpText", "Messages" }, language.Sections);
		// Pairs come back as one flat list of alternating keys and values, trimmed and without the
		// trailing comment.
		Assert.Equal(new ArrayList { "Games", "Spiele...", "Exit", "Ende" }, language.GetPairs("Labels"));
		// The backslash and n characters in the file become a real newline character.
		Assert.Equal("Falsches\nKennwort", language.GetPairs("Messages")[1]);
		// A $File key is returned as $Text with the contents of the named file, which is found in
		// the same folder as the language file.
		Assert.Equal("$Text", language.GetPairs("HelpText")[0]);
		Assert.Contains("Zeile 2", (string)language.GetPairs("HelpText")[1]);
		Directory.Delete(folder, true);
	}
}
