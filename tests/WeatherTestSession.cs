using System.Net;
using System.Net.Sockets;
using EvroLio;

namespace Tests;

/// <summary>
/// A Door session whose caller is the test, on a loopback telnet connection handed to Door in a
/// DOOR32.SYS.
/// </summary>
public sealed class WeatherTestSession : IDisposable
{
	private readonly string _dropFile = Path.Combine(Path.GetTempPath(), $"door32-{Guid.NewGuid():N}.sys");

	public WeatherTestSession()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		Caller = new TcpClient();
		Caller.Connect((IPEndPoint)listener.LocalEndpoint);
		Socket door = listener.AcceptSocket();
		listener.Stop();
		int handle = (int)door.Handle;
		// Door owns the descriptor from here on and closes it at Shutdown.
		door.SafeHandle.SetHandleAsInvalid();
		System.IO.File.WriteAllLines(_dropFile, new[] { "2", handle.ToString(), "38400", "Test BBS", "1", "Real Name", "Alias", "100", "60", "1", "1" });
		Door.Startup(new[] { "-D" + _dropFile });
		Caller.Client.ReceiveTimeout = 5000;
		Caller.GetStream().ReadExactly(new byte[6]);
	}

	public TcpClient Caller { get; }

	/// <summary>
	/// The bytes the door sent until it has been quiet for a moment.
	/// </summary>
	public byte[] ReceiveQuiet()
	{
		var bytes = new MemoryStream();
		byte[] buffer = new byte[65536];
		int count;
		while (Caller.Client.Poll(300_000, SelectMode.SelectRead) && (count = Caller.Client.Receive(buffer)) > 0)
		{
			bytes.Write(buffer, 0, count);
		}
		return bytes.ToArray();
	}

	public void Dispose()
	{
		Door.Shutdown();
		Caller.Dispose();
		System.IO.File.Delete(_dropFile);
	}
}
