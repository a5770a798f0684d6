/*
 * Feeds small in-memory inputs to the data readers and device helpers and compares what they
 * report with values worked out by hand. StartFont builds a scene around one XML bitmap font text
 * with three glyphs and one kerning pair, on a 256 x 256 page with a material texture of that
 * size; the glyph test runs it with glyphs keyed both by letter name and by id. The other tests
 * cover level-name lookup with its fallback, aspect-ratio naming for set screen sizes, and
 * SoundChannel's choice of AudioSource.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The data readers and device helpers: the bitmap font import, the level names list, the screen's
/// aspect ratio and the sound channel's AudioSource.
/// </summary>
public class FontAndListTests : GameTest
{
	const string Font =
		"<?xml version=\"1.0\"?>\n" +
		"<font>\n" +
		"  <info face=\"Candy\" size=\"32\" bold=\"0\" italic=\"0\" charset=\"\" unicode=\"1\" stretchH=\"100\" smooth=\"1\" aa=\"1\" padding=\"0,0,0,0\" spacing=\"1,1\"/>\n" +
		"  <common lineHeight=\"32\" base=\"26\" scaleW=\"256\" scaleH=\"256\" pages=\"1\" packed=\"0\"/>\n" +
		"  <pages><page id=\"0\" file=\"candy_0.png\"/></pages>\n" +
		"  <chars count=\"3\">\n" +
		"    <char id=\"65\" x=\"64\" y=\"0\" width=\"32\" height=\"32\" xoffset=\"1\" yoffset=\"2\" xadvance=\"30\" page=\"0\" chnl=\"15\" letter=\"A\"/>\n" +
		"    <char id=\"86\" x=\"96\" y=\"128\" width=\"16\" height=\"64\" xoffset=\"0\" yoffset=\"4\" xadvance=\"28\" page=\"0\" chnl=\"15\" letter=\"V\"/>\n" +
		"    <char id=\"32\" x=\"0\" y=\"0\" width=\"0\" height=\"0\" xoffset=\"0\" yoffset=\"0\" xadvance=\"8\" page=\"0\" chnl=\"15\" letter=\"space\"/>\n" +
		"  </chars>\n" +
		"  <kernings count=\"1\">\n" +
		"    <kerning first=\"65\" second=\"86\" amount=\"-3\"/>\n" +
		"  </kernings>\n" +
		"</font>\n";

	ImportFNT StartFont(bool keyedByLetter)
	{
		ImportFNT font = null;
		StartScene(() =>
		{
			font = new GameObject("font").AddComponent<ImportFNT>();
			font.formatContainsLetterName = keyedByLetter;
			font.fontFile = new TextAsset(Font);
			// The texture's 256 x 256 size matches the page size in the font text, so the UVs
			// checked below come out the same whichever of the two is divided by.
			font.fontMaterial = new Material((Shader)null) { mainTexture = new Texture2D(256, 256) };
		});
		return font;
	}

	[Theory]
	[InlineData(true)]    // glyphs stored under their letter names
	[InlineData(false)]   // glyphs stored under their ids
	public void ImportFNTReadsEachGlyphsUVsAndQuad(bool keyedByLetter)
	{
		ImportFNT font = StartFont(keyedByLetter);
		Assert.Equal(32, font.size);

		ImportFNT.FNTChar a = font.Get('A');
		Assert.Equal(65, a.id);
		Assert.Equal(30, a.xadvance);
		// x 64..96, y 0..32 of a 256 x 256 page; v counts up from the bottom.
		Assert.Equal(new[] { new Vector2(0.25f, 1f), new Vector2(0.375f, 1f), new Vector2(0.375f, 0.875f), new Vector2(0.25f, 0.875f) }, a.uvs);
		// Quad corners start at (xoffset, -yoffset) = (1, -2) and extend by width 32 to the right
		// and height 32 downward, giving 33 and -34.
		Assert.Equal(new[] { new Vector3(1, -2, 0), new Vector3(33, -2, 0), new Vector3(33, -34, 0), new Vector3(1, -34, 0) }, a.vertices);

		ImportFNT.FNTChar v = font.Get('V');
		Assert.Equal(new Vector2(0.375f, 0.5f), v.uvs[0]);
		// V spans x 96..112 and y 128..192: u runs 96/256 = 0.375 to 112/256 = 0.4375, and v runs
		// 1 - 128/256 = 0.5 down to 1 - 192/256 = 0.25.
		Assert.Equal(new Vector2(0.4375f, 0.25f), v.uvs[2]);
		Assert.Equal(8, font.Get(' ').xadvance);
	}

	[Fact]
	public void ImportFNTReadsTheKerningPairsInTheirOrder()
	{
		ImportFNT font = StartFont(true);
		Assert.Equal(-3, font.GetKerning('A', 'V'));
		// The pair is stored one way round, A then V, so the reverse order finds no kerning and
		// gives 0.
		Assert.Equal(0, font.GetKerning('V', 'A'));
	}

	[Fact]
	public void ImportFNTGivesAnEmptyGlyphAndAWarningForALetterNotInTheFont()
	{
		ImportFNT font = StartFont(true);
		ImportFNT.FNTChar z = font.Get('Z');
		Assert.Equal(0, z.width);
		Assert.Equal(0, z.xadvance);
		Assert.Null(z.uvs);
		Assert.Contains("warning: Character not found: [Z]", Host.Log);
	}

	[Fact]
	public void LevelListNamesAListedLevelAndFallsBackForAnUnlistedOne()
	{
		LevelList list = null;
		StartScene(() =>
		{
			list = new GameObject("levelList").AddComponent<LevelList>();
			list.levelList = new TextAsset("1, candy_forest\n2, lollipop_lake");
		});
		Assert.Equal("lollipop_lake", list.GetLevelName(2));
		// Level 7 is not in the list, so its name is built from the number.
		Assert.Equal("level_7", list.GetLevelName(7));

		// A list saved with Windows line endings names its levels the same.
		list = new GameObject("windowsList").AddComponent<LevelList>();
		list.levelList = new TextAsset("1, candy_forest\r\n2, lollipop_lake\r\n");
		Assert.Equal("candy_forest", list.GetLevelName(1));
		Assert.Equal("lollipop_lake", list.GetLevelName(2));
	}

	[Theory]
	[InlineData(768, 1024, ScreenUtils.AspectRatio.RATIO_4_3)]
	[InlineData(960, 640, ScreenUtils.AspectRatio.RATIO_3_2)]     // landscape reads as its portrait
	[InlineData(800, 1280, ScreenUtils.AspectRatio.RATIO_16_10)]
	[InlineData(480, 800, ScreenUtils.AspectRatio.RATIO_15_9)]
	[InlineData(640, 1136, ScreenUtils.AspectRatio.RATIO_16_9)]
	public void ScreenUtilsNamesTheScreensAspectRatio(int width, int height, ScreenUtils.AspectRatio expected)
	{
		// Ratios of the short side to the long: 768/1024 = 0.75 for 4:3, 800/1280 = 0.625 for
		// 16:10, 480/800 = 0.6 for 15:9, 640/1136 = 0.563 for 16:9, and 960 x 640 read as 640 x
		// 960 = 0.667 for 3:2.
		Host.SetScreen(width, height, 326);
		Assert.Equal(expected, ScreenUtils.GetAspectRatio());
	}

	[Fact]
	public void SoundChannelTakesTheAudioSourceBesideItUnlessOneIsAssigned()
	{
		SoundChannel plain = null, assigned = null;
		AudioSource beside = null, other = null;
		StartScene(() =>
		{
			GameObject channel = new GameObject("channel0");
			beside = channel.AddComponent<AudioSource>();
			plain = channel.AddComponent<SoundChannel>();

			other = new GameObject("musicSource").AddComponent<AudioSource>();
			GameObject music = new GameObject("channel1");
			music.AddComponent<AudioSource>();
			assigned = music.AddComponent<SoundChannel>();
			assigned.audioSource = other;
		});
		// plain has no AudioSource assigned and takes the one on its own object; assigned keeps
		// other even though its own object also has one.
		Assert.Same(beside, plain.audioSource);
		Assert.Same(other, assigned.audioSource);
	}
}
