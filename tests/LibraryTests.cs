/*
 * Checks the library through a DoorSession for the drawing calls, whose bytes are read back as a
 * terminal screen, and directly for registration keys, encryption and data files.
 */
using EvroLio;

namespace Tests;

/// <summary>
/// GameUtility's drawing as the caller receives it, registration keys, encryption and the file
/// utilities.
/// </summary>
public class LibraryTests
{
	[Fact]
	public void DieFaceAndBigNumberReachTheirCellsAsCp437Bytes()
	{
		using var session = new DoorSession();
		GameUtility.DrawDie(5, 10, 4, Door.White, Door.RED, false);
		GameUtility.DrawNumber(4, 30, 10, Door.Yellow, Door.BLACK, 1, 24);
		GameUtility.DrawAsciiXY((short)GameUtility.BOXDOUBLEHORIZONTALDOUBLEDOWN, 1, 1);

		var screen = new TestScreen(session.ReceiveQuiet());
		// The die face has pips (0xFE) at the four corners and the centre of a block 7 wide and 3
		// rows high. The 4 is built from the block bytes 0xDB and 0xDF, and the box constant
		// arrives as 0xCB.
		Assert.Equal(" \xFE   \xFE ", screen.At(10, 4, 7));
		Assert.Equal("   \xFE   ", screen.At(10, 5, 7));
		Assert.Equal(" \xFE   \xFE ", screen.At(10, 6, 7));
		Assert.Equal(" \xDB \xDB ", screen.At(30, 10, 5));
		Assert.Equal(" \xDF\xDF\xDB ", screen.At(30, 11, 5));
		Assert.Equal("   \xDF ", screen.At(30, 12, 5));
		Assert.Equal("\xCB", screen.At(1, 1, 1));
	}

	[Fact]
	public void FeatureUnlockerAcceptsOnlyTheKeyMadeForTheSameProductAndBbs()
	{
		var (key, iv) = EncryptionHelper.GenerateIV("TestSecret-0123456789-abcdefghij");
		string valid = RegistrationKeyGenerator.GenerateAndEncryptKey("TestProduct", "Test BBS", key, iv);
		var unlocker = new FeatureUnlocker(valid, key, iv);

		// A second key made for the same product and BBS is accepted, while one made for another
		// BBS name is refused, as is text that is no key.
		Assert.True(unlocker.CheckKeyAndUnlock(RegistrationKeyGenerator.GenerateAndEncryptKey("TestProduct", "Test BBS", key, iv)));
		Assert.False(unlocker.CheckKeyAndUnlock(RegistrationKeyGenerator.GenerateAndEncryptKey("TestProduct", "Other BBS", key, iv)));
		Assert.False(unlocker.CheckKeyAndUnlock("not a key"));
	}

	[Fact]
	public void EncryptionRoundTrips()
	{
		var (key, iv) = EncryptionHelper.GenerateIV("TestSecret-0123456789-abcdefghij");
		// The text ends in a char past ASCII, so the round trip has to carry that char as well.
		string cipher = EncryptionHelper.Encrypt("door text \u00DB", key, iv);
		Assert.NotEqual("door text \u00DB", cipher);
		Assert.Equal("door text \u00DB", EncryptionHelper.Decrypt(cipher, key, iv));
	}

	[Fact]
	public void DataFileExistCreatesThenRefreshesAFileFromAnEarlierDay()
	{
		string file = Path.Combine(Path.GetTempPath(), $"data-{Guid.NewGuid():N}.txt");
		try
		{
			// The first call gives false because it had to create the file, and the second gives
			// true because the file is already there from today.
			Assert.False(LorledorFileUtils.DataFileExist(file, false));
			Assert.True(LorledorFileUtils.DataFileExist(file, false));

			System.IO.File.WriteAllText(file, "a long line of yesterday's data that must go");
			System.IO.File.SetLastWriteTime(file, DateTime.Today.AddDays(-1));
			// A file last written on an earlier day counts as absent: its old text is gone and it
			// now starts with a refresh line.
			Assert.False(LorledorFileUtils.DataFileExist(file, false));
			Assert.StartsWith("File refreshed on: ", System.IO.File.ReadAllText(file));
			Assert.DoesNotContain("yesterday", System.IO.File.ReadAllText(file));
		}
		finally
		{
			System.IO.File.Delete(file);
		}
	}
}
