/*
 * Checks the opening of the start scene through Host: the splash fade, the slideshow and its
 * music, a click that skips it, and the access-key gate, with its field focus and the security
 * files it refuses. Each test passes checkSecurityFile to Start and then waits for the gate's
 * PasswordInput. The first two tests also pass skipOpening false, so the splash and slideshow
 * play.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The start: splash, opening slideshow with its music, and the access-key gate.
public class StartTests
{
	[Fact]
	public void SplashFadesThenTheOpeningPlaysWithMusicUntilBothEnd()
	{
		using(Host host = new Host())
		{
			host.Start(checkSecurityFile: true, skipOpening: false);
			// At 0.3 s the logo is mid-fade, its alpha between 0.1 and 0.9.
			host.Run(0.3f);
			Image logo = Host.Find<Image>("SplashLogo");
			Assert.InRange(logo.color.a, 0.1f, 0.9f);
			Assert.True(host.RunUntil(() => Host.Find<UISlideShow>("OpeningSlideShow") != null, 8f));
			Assert.Null(Host.Find<Image>("SplashLogo"));
			MusicController music = host.scene.gameController.GetMusicController();
			Assert.False(music.CurrentlyFinished());
			// The gate appears only once both the slideshow and its music have ended, within 20 s.
			Assert.True(host.RunUntil(() => Host.Find<InputField>("PasswordInput") != null, 20f));
			Assert.True(music.CurrentlyFinished());
			Assert.Null(Host.Find<UISlideShow>("OpeningSlideShow"));
		}
	}

	[Fact]
	public void ALeftClickSkipsTheOpening()
	{
		using(Host host = new Host())
		{
			host.Start(checkSecurityFile: true, skipOpening: false);
			Assert.True(host.RunUntil(() => Host.Find<UISlideShow>("OpeningSlideShow") != null, 8f));
			UISlideShow show = Host.Find<UISlideShow>("OpeningSlideShow");
			// A left click anywhere must finish the show within 0.05 s.
			Input.Click(10f, 10f);
			host.Run(0.05f);
			Assert.True(show.CurrentlyFinished());
			Assert.True(host.RunUntil(() => Host.Find<InputField>("PasswordInput") != null, 3f));
		}
	}

	[Fact]
	public void TheGateRefusesEmptyAndWrongKeysAndBackReturns()
	{
		using(Host host = new Host())
		{
			host.Start(checkSecurityFile: true);
			Assert.True(host.RunUntil(() => Host.Find<InputField>("PasswordInput") != null));
			Assert.Contains("TYPE THE ACCESS KEY.", Host.ScreenText());

			// A key of only spaces brings no error screen, so there is no Back button.
			host.Type("PasswordInput", "   ");
			host.Click("Continue");
			Assert.Null(Host.Find<Button>("Back"));

			host.Type("PasswordInput", "guess");
			host.Click("Continue");
			Assert.Contains("THIS ACCESS KEY IS NOT VALID.", Host.ScreenText());
			host.Click("Back");
			Assert.Null(Host.Find<Button>("Back"));
			Assert.NotNull(Host.Find<InputField>("PasswordInput"));
			Assert.Null(Host.Find<Button>("Play"));
			// A refused key must not be written to the security file.
			Assert.False(File.Exists(Path.Combine(host.dataPath, GameStarter.FILE_NAME_SECURITY)));
		}
	}

	[Fact]
	public void TabMovesFocusBetweenTheFields()
	{
		using(Host host = new Host())
		{
			host.Start(checkSecurityFile: true);
			Assert.True(host.RunUntil(() => Host.Find<InputField>("PasswordInput") != null));
			UnityEngine.EventSystems.EventSystem system = UnityEngine.EventSystems.EventSystem.current;
			host.Type("PasswordInput", "abc");
			Assert.Equal(Host.Find<InputField>("PasswordInput").gameObject, system.currentSelectedGameObject);
			// Each Tab moves one step, from the field to Continue and back again.
			Input.PressKey(KeyCode.Tab);
			host.Run(0.05f);
			Assert.Equal(Host.Find<Button>("Continue").gameObject, system.currentSelectedGameObject);
			Input.PressKey(KeyCode.Tab);
			host.Run(0.05f);
			Assert.Equal(Host.Find<InputField>("PasswordInput").gameObject, system.currentSelectedGameObject);
		}
	}

	[Theory]
	[InlineData(null, "security file does not yet exist")]
	[InlineData("short", "security file content too short")]
	[InlineData("01234567890123456789another-machine-identifier01234567890123456789", "key obtained from file is inadequate")]
	public void SecurityFilesThatDoNotHoldThisMachineAreRefused(string content, string logged)
	{
		using(Host host = new Host())
		{
			// The null case writes no file. The other cases write text that fails a different
			// check, each logged with its own line.
			if(content != null) File.WriteAllText(Path.Combine(host.dataPath, GameStarter.FILE_NAME_SECURITY), content);
			host.Start(checkSecurityFile: true);
			Assert.True(host.RunUntil(() => Host.Find<InputField>("PasswordInput") != null));
			Assert.Contains(logged, host.Log);
			Assert.Null(Host.Find<Button>("Play"));
		}
	}
}
