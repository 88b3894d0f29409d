using System.Text;
using System.Text.RegularExpressions;
using EvroLio.Weather.Helper;
using EvroLio.Weather.Models.WeatherModel;
using WeatherStandIn;

namespace Tests;

/// <summary>
/// The radar and map viewers as a caller sees them, against the weather stand-in. Every run is
/// unregistered. In the stand-in a storm always sits on 30N 102W, and 34N 98W stays calm.
/// </summary>
public class RadarTests
{
	private const string GeoapifyKey = "0123456789abcdef0123456789abcdef";

	private readonly HttpClient _client = new HttpClient(new WeatherStandInHandler());

	private static readonly TimeSpan Limit = TimeSpan.FromSeconds(20);

	/// <summary>
	/// What the door sent until the pattern has come, read in chunks (sixel frames are large).
	/// </summary>
	private static string Until(DoorSession session, string expected)
	{
		var text = new StringBuilder();
		byte[] buffer = new byte[65536];
		while (!Regex.IsMatch(text.ToString(), expected, RegexOptions.Singleline))
		{
			int count = 0;
			try
			{
				count = session.Caller.Client.Receive(buffer);
			}
			catch (System.Net.Sockets.SocketException)
			{
			}
			Assert.True(count > 0, "did not receive: " + expected + "\nreceived: " + text);
			text.Append(Encoding.Latin1.GetString(buffer, 0, count));
		}
		return text.ToString();
	}

	private Task<bool> TextLoop(Wx model, double latitude, double longitude)
	{
		return Task.Run(() => RadarHelper.ConvertRadar(_client, model, 6, latitude, longitude, "Here", 4, "Radar", false, false, "", false, "", "O", "", false, false, 0));
	}

	[Fact]
	public async Task TextLoopShowsFourFramesThenTheNoticePausesOnPAndEndsOnE()
	{
		Wx model = await ApiHelper.GetRadarJson(_client);
		using var session = new DoorSession();
		Task<bool> loop = TextLoop(model, 30, -102);

		string shown = Until(session, "UNREGISTERED EVALUATION COPY");
		for (int frame = 1; frame <= 4; frame++)
		{
			string drawn = shown.Substring(shown.IndexOf($"view: 0{frame} of 16"));
			Assert.Contains("\x1b[3;1H", drawn);
			Assert.Contains("m\u00DB", drawn);
		}
		// Frame 5 is the notice alone: no radar cell is drawn after its header.
		Assert.DoesNotContain("m\u00DB", shown.Substring(shown.IndexOf("view: 05 of 16")));

		session.Send("P");
		Until(session, "roceed.*AI-WX Weather");
		Assert.Equal("", session.ReceiveQuiet(700));
		session.Send("x");
		Until(session, " view: ");
		session.Send("E");
		Assert.True(await loop.WaitAsync(Limit));
	}

	[Fact]
	public async Task BlankRadarAsksFirstAndNDeclines()
	{
		Wx model = await ApiHelper.GetRadarJson(_client);
		using var session = new DoorSession();
		Task<bool> loop = TextLoop(model, 34, -98);

		string shown = Until(session, Regex.Escape("Continue viewing blank radar screen? [Y/N]: "));
		Assert.Contains("did not detect any blips", shown);
		Assert.DoesNotContain(" view: ", shown);
		session.Send("N");
		Assert.False(await loop.WaitAsync(Limit));
		Assert.Equal("", session.ReceiveQuiet());
	}

	[Fact]
	public async Task SixelRadarWritesASixelSequenceForEachFrame()
	{
		Wx model = await ApiHelper.GetRadarJson(_client);
		using var session = new DoorSession();
		Task<bool> loop = Task.Run(() => RadarHelper.ConvertSixelRadar(_client, model, 6, 30, -102, "Here", 6, "Radar", false, false, "", false, "", GeoapifyKey, false, false, 0, false, 0, 0));

		string shown = Until(session, "UNREGISTERED EVALUATION COPY");
		// Frames 1 to 4, each a whole sequence at the image's place; frame 5 is the notice.
		Assert.Equal(4, Regex.Matches(shown, "\x1b\\[5;12H\x1bPq\"1;1;\\d+;\\d+(#\\d+;2;\\d+;\\d+;\\d+)+#[^\x1b]+\x1b\\\\").Count);
		Assert.Contains("view: 05 of 16", shown.Substring(shown.LastIndexOf("\x1bPq")));
		session.Send("E");
		Assert.True(await loop.WaitAsync(Limit));
	}

	[Fact]
	public async Task SixelMapShowsAListedMapAndReturnsFalseAfterMoreForAnUnlistedKey()
	{
		using var session = new DoorSession();
		Assert.True(await RadarHelper.ConvertSixelMap(_client, "M").WaitAsync(Limit));
		Assert.Matches("\x1bPq\"1;1;640;360#", Until(session, "\x1b\\\\"));

		Task<bool> map = Task.Run(() => RadarHelper.ConvertSixelMap(_client, "Z"));
		Assert.Contains("An error occurred", Until(session, "Press Any Key"));
		Assert.False(map.IsCompleted);
		session.Send(" ");
		Assert.False(await map.WaitAsync(Limit));
	}
}
