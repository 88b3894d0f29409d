using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using EvroLio;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

/// <summary>
/// Door running as in a real session: the test is the caller on one end of a loopback telnet
/// connection, and Door has the other end's descriptor from a DOOR32.SYS the test writes.
/// </summary>
public sealed class DoorSession : IDisposable
{
	public DoorSession(int access = 100, int minutes = 60)
	{
		(Socket door, TcpClient caller) = Connect();
		Caller = caller;
		int handle = (int)door.Handle;
		// Door owns the descriptor from here on and closes it at Shutdown. As a BBS hands it
		// over, child processes of the door (a transfer program) may inherit it.
		door.SafeHandle.SetHandleAsInvalid();
		Assert.Equal(0, fcntl(handle, 2 /* F_SETFD */, 0));
		DropFile = Path.Combine(Path.GetTempPath(), $"door32-{Guid.NewGuid():N}.sys");
		System.IO.File.WriteAllLines(DropFile, new[] { "2", handle.ToString(), "38400", "Test BBS", "1", "Real Name", "Alias", access.ToString(), minutes.ToString(), "1", "1" });
		Door.Startup(new[] { "-D" + DropFile });
		Caller.ReceiveTimeout = 5000;
		byte[] telnet = Receive(6);
		Assert.Equal(new byte[] { 255, 251, 1, 255, 251, 3 }, telnet);
	}

	public TcpClient Caller { get; }

	/// <summary>
	/// A loopback connection: the door's end and the caller's.
	/// </summary>
	public static (Socket Door, TcpClient Caller) Connect()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		var caller = new TcpClient();
		caller.Connect((IPEndPoint)listener.LocalEndpoint);
		Socket door = listener.AcceptSocket();
		listener.Stop();
		return (door, caller);
	}

	public string DropFile { get; }

	/// <summary>
	/// Sends bytes to the door as the caller's terminal would.
	/// </summary>
	public void Send(params byte[] bytes) => Caller.GetStream().Write(bytes);

	public void Send(string text) => Send(Encoding.Latin1.GetBytes(text));

	/// <summary>
	/// Reads exactly count bytes from the door.
	/// </summary>
	public byte[] Receive(int count)
	{
		byte[] bytes = new byte[count];
		Caller.GetStream().ReadExactly(bytes);
		return bytes;
	}

	/// <summary>
	/// Everything the door sent until it has been quiet for the given time, as Latin-1 text (one
	/// char a byte).
	/// </summary>
	public string ReceiveQuiet(int quietMs = 300)
	{
		var text = new StringBuilder();
		byte[] buffer = new byte[65536];
		int count;
		while (Caller.Client.Poll(quietMs * 1000, SelectMode.SelectRead) && (count = Caller.Client.Receive(buffer)) > 0)
		{
			text.Append(Encoding.Latin1.GetString(buffer, 0, count));
		}
		return text.ToString();
	}

	/// <summary>
	/// Reads until the text has come, with a time limit.
	/// </summary>
	public string ReceiveUntil(string expected, int timeoutMs = 10000)
	{
		var text = new StringBuilder();
		var deadline = DateTime.Now.AddMilliseconds(timeoutMs);
		byte[] one = new byte[1];
		Caller.ReceiveTimeout = timeoutMs;
		while (!text.ToString().Contains(expected))
		{
			Assert.True(DateTime.Now < deadline, "did not receive: " + expected + "\nreceived: " + text);
			Assert.Equal(1, Caller.Client.Receive(one));
			text.Append((char)one[0]);
		}
		return text.ToString();
	}

	public void Dispose()
	{
		Door.Shutdown();
		Caller.Dispose();
		System.IO.File.Delete(DropFile);
	}

	[DllImport("libc", SetLastError = true)]
	private static extern int fcntl(int fd, int cmd, int arg);
}
