/*
 * Boots the game from scratch on a chosen save file and checks the main menu. It covers the
 * buttons shown with and without a save, quitting through the confirm panel, and options written
 * to save.txt and shown again after a restart. It also covers the start page and car carried into
 * the level, and option rows stepped directly through MainMenuManager calls. Save writes a
 * save.txt, headed by the format line, into a new data folder. Play runs the script and exposes
 * the log the tests search.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 2-4: the main menu by save state, the options saved and read back, the start point and car chosen for the level.
[Collection("engine")]
public class MenuTests
{
	/// <summary>
	/// Every run begins with this tap at frame 30; all later input is timed after it.
	/// </summary>
	const string Boot = "30 tap 540 960\n";

	static string Save(params string[] lines)
	{
		var dir = TestData.Folder();
		File.WriteAllLines(Path.Combine(dir, "save.txt"), new[] { "LanleLiaSave 1" }.Concat(lines));
		return dir;
	}

	[Fact]
	public void MenuOffersStartGameWithoutASaveAndNewGameContinueWithOneAndQuitsOnConfirm()
	{
		using (var p = new Play(TestData.Folder(), Boot + "140 screen\n").Frames(145))
		{
			Assert.Contains("  MainMenuManager/MainMenu/Button_Continue/Text: START GAME", p.Log);
			// With no save, neither New Game nor Wheelspedia appears in the screen dump.
			Assert.DoesNotContain(p.Log, l => l.Contains("Button_NewGame") || l.Contains("Button_Wheelspedia"));
		}
		// Cancel, with Continue selected, leads to the confirm panel, which the second screen dump
		// shows before Yes requests the quit.
		var exit = "140 screen\n150 select Button_Continue\n151 cancel\n152 screen\n153 click Button_ExitYes\n";
		using (var p = new Play(Save("bool SAVE_isPresent=true", "string Wheelspedia=Roma"), Boot + exit).Frames(200))
		{
			Assert.Contains("  MainMenuManager/MainMenu/Button_NewGame/Text: NEW GAME", p.Log);
			Assert.Contains("  MainMenuManager/MainMenu/Button_Continue/Text: CONTINUE", p.Log);
			Assert.Contains("  MainMenuManager/MainMenu/Button_Wheelspedia/Text: WHEELSPEDIA", p.Log);
			Assert.Contains("  MainMenuManager/ConfirmExit/Explanation: Do you want to quit the game?", p.Log);
			Assert.True(Engine.QuitRequested);
		}
	}

	[Fact]
	public void OptionsAreSavedOnBackAndReadBackAfterARestart()
	{
		var dir = TestData.Folder();
		var clicks = new[] { "Options", "MusicLeftArrow", "MusicLeftArrow", "SfxLeftArrow", "TextLeftArrow", "QualityValue", "LanguageValue", "Back" };
		// Clicks go two frames apart from frame 150, so Back lands at 164, inside the 170 frames
		// run.
		var input = Boot + string.Concat(clicks.Select((c, i) => (150 + 2 * i) + " click Button_" + c + "\n"));
		using (new Play(dir, input).Frames(170)) { }
		var saved = File.ReadAllLines(Path.Combine(dir, "save.txt"));
		// The listed lines must all be present in the saved file; other lines are allowed.
		Assert.Subset(saved.ToHashSet(), new[] { "int MusicVolume=3", "int SFXVolume=4", "int TextSpeed=3", "int Quality=1", "string currLang=it" }.ToHashSet());
		using (var p = new Play(dir, Boot + "150 click Button_Options\n152 screen\n").Frames(155))
		{
			Assert.Contains("  MainMenuManager/Options/Button_LanguageValue/Text: Italiano", p.Log);
			Assert.Contains("  MainMenuManager/Options/Button_MusicVolumeValue/Text: 3", p.Log);
			Assert.Contains("  MainMenuManager/Options/Button_TextSpeedValue/Text: 80%", p.Log);
			Assert.Contains("  MainMenuManager/Options/Row_Quality/Button_QualityValue/Text: Bassa", p.Log);
			// The levels 3 and 4 read back as volumes 0.6 and 0.8, that is, a fifth of the level.
			Assert.Equal(0.6f, FMODIntegration.musicVolume, 4);
			Assert.Equal(0.8f, FMODIntegration.sfxVolume, 4);
		}
	}

	[Fact]
	public void ChosenStartPointAndCarGoToTheLevelAndALockedStartDoesNot()
	{
		var dir = Save("bool tutorialPlayed=true", "bool reachedBracciano=true");
		var input = Boot + "150 click Button_Continue\n160 click Page_2\n165 click Button_StartGame\n170 click Page_3\n175 click Button_CarRight\n210 click Button_CarColor\n215 click Button_StartGame\n";
		using (var p = new Play(dir, input))
		{
			// Every level builder is emptied, so starting a level builds no road or cars.
			foreach (var level in Engine.Builders.Keys.Where(k => k.StartsWith("LEVEL")).ToList()) Engine.Builders[level] = () => { };
			// Running 205 frames stops before the colour click at 210, so the paint setup below is
			// in place when that click fires.
			p.Frames(205);
			var row = Object.FindObjectOfType<SelectCar>();
			// A body painted in two material slots, both listed as its alternate materials.
			var datsun = row.unlockedCars[1];
			var properties = datsun.carsProperties[(int)CARS.Datsun240z];
			var body = datsun.carCollider.GetComponent<Renderer>();
			// The body gets two slots sharing one material, so a colour change has to reach both
			// indices.
			body.sharedMaterials = new[] { body.sharedMaterial, body.sharedMaterial };
			properties.alternateMaterialIndex = new[] { 0, 1 };
			int colours = properties.carColors.Length, before = SelectCar.colorIndex;
			// Eight more frames take in the colour click at 210.
			p.Frames(8);
			// The click steps the index by one and wraps; with 4 colours, index 3 goes to 0.
			Assert.Equal((before + 1) % colours, SelectCar.colorIndex);
			Assert.All(body.sharedMaterials, x => Assert.Equal(properties.carColors[SelectCar.colorIndex], x.color));
			// SetColor repaints the earlier colour directly, without another click.
			datsun.SetColor(before);
			Assert.All(body.sharedMaterials, x => Assert.Equal(properties.carColors[before], x.color));
			// The rest of the run covers the Start at 215; Bracciano is the only level loaded, so
			// the Start at 165 on page 2 launched nothing.
			p.Frames(112);
			Assert.Equal(new[] { "[scene] LEVEL_BRACCIANO" }, p.Log.Where(l => l.Contains("LEVEL")));
			Assert.Equal((int)CARS.Datsun240z, SelectCar.selectedCar);
			// Page 3 starts from Bracciano_l2.
			Assert.Equal(LOCATIONS.Bracciano_l2, MissionManager.startLocation);
		}
	}

	[Fact]
	public void ConfirmingTheOptionsKeepsTheSavedTextSizeAndTheRowsAPhoneHidesStepThroughTheirValues()
	{
		var dir = Save("int bigText=1");
		// All four rows are stepped by +1 in the same frame, one frame after Apply.
		var moves = string.Concat(new[] { "TextSizeMove", "VSyncMove", "ResolutionMove", "FullscreenMove" }.Select(m => "153 call MainMenuManager MainMenuManager.Options_" + m + " 1\n"));
		using (new Play(dir, Boot + "150 click Button_Options\n152 click Button_Apply\n" + moves).Frames(160))
		{
			var m = Object.FindObjectOfType<MainMenuManager>();
			var values = new[] { m.Options_textSizeValueButtonText, m.Options_vsyncValueButtonText, m.Options_resolutionValueButtonText, m.Options_fullscreenValueButtonText };
			// With bigText=1 saved, one step shows Small, and the other rows read No, 1080x1920
			// and No after their steps.
			Assert.Equal(new[] { "Small", "No", "1080x1920", "No" }, values.Select(t => t.text));
		}
		// Read after the run has ended: Apply and the steps leave the saved text size line as it
		// was.
		Assert.Contains("int bigText=1", File.ReadAllLines(Path.Combine(dir, "save.txt")));
	}
}
