using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The legal and about screens: localized text in a box that scrolls when dragged.</summary>
public class TextBoxTests : GameTest
{
	static GUI.Control Box(string containing) { return GUI.Controls.First(c => c.kind == "box" && c.text.Contains(containing)); }

	[Fact]
	public void SimpleTextBoxShowsTheLegalTextInTheChosenLanguageAndScrollsOnADrag()
	{
		GameObject legal = null;
		StartScene(() => legal = new GameObject("Legal", typeof(SimpleTextBox)));
		Run("screen");
		string english = Localization.Get("responsible_for_this_game");
		float top = Box(english).rect.y;

		Run("drag 320 500 320 700");
		Assert.Equal(top - 100, Box(english).rect.y, 1);

		PlayerProfile.SetLocalization("fr");
		legal.SetActive(false);
		legal.SetActive(true);
		Run("wait 0.1");
		Assert.NotEqual(english, Localization.Get("responsible_for_this_game"));
		Assert.Contains(Localization.Get("responsible_for_this_game"), Box("Springfield").text);
	}

	// The about box with its sixteen images, as the map's info popup holds it.
	static void About()
	{
		AboutTextBox about = new GameObject("About").AddComponent<AboutTextBox>();
		for (int i = 1; i <= 16; i++)
			typeof(AboutTextBox).GetField("img" + i).SetValue(about, new Texture2D(32, 32) { name = "img" + i });
	}

	[Fact]
	public void AboutTextBoxShowsTheVersionAndCreditsAndScrollsOnlyWhileDraggedInsideTheBox()
	{
		StartScene(About);
		Run("screen");
		string credits = Localization.Get("development_team");
		GUI.Control box = Box(credits);
		Assert.StartsWith("v" + PlayerProfile.CURRENT_VERSION + "\n", box.text);
		Assert.Equal(16, GUI.Controls.Count(c => c.text.StartsWith("[img")));

		Run("drag 20 500 20 700");
		Assert.Equal(box.rect.y, Box(credits).rect.y, 1);
		Run("drag 320 500 320 700");
		Assert.True(Box(credits).rect.y < box.rect.y - 50);
	}

#if UNITY_ANDROID
	[Fact]
	public void AboutTextBoxDrawnTwiceAsLargeOnAWideScreenScrollsOnADragInsideTheBoxAsDrawn()
	{
		Host.SetScreen(1280, 2272, 326);
		StartScene(About);
		Run("screen");
		string credits = Localization.Get("development_team");
		float top = Box(credits).rect.y;
		// The box, 441 wide at scale 1, is drawn from x 218 to 1100: 300 lies inside it only as drawn.
		Run("drag 300 700 300 900");
		Assert.True(Box(credits).rect.y < top - 50);
	}
#endif
}
