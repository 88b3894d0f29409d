using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using EvroLio;

namespace Tests;

/// <summary>
/// Every way LorledorFileTransfer sends files, each received by lrzsz's rz on the caller's end of a
/// loopback connection.
/// </summary>
public sealed class FileTransferTests : IDisposable
{
	private readonly string _folder = Directory.CreateTempSubdirectory("transfer-").FullName;

	[Fact]
	public async Task RawSocketSendArrivesWhole()
	{
		var (door, caller) = DoorSession.Connect();
		using (door)
		using (caller)
		{
			string file = MakeFile("raw.bin");
			Task<int> rz = Rz(caller.Client);
			Assert.True(await Bounded(() => LorledorFileTransfer.SendFileRawSocketAsync(file, door, "sz")));
			await AssertArrived(rz, file);

			// What the caller sends after the send is the door's to read.
			caller.Client.Send(new[] { (byte)'x' });
			door.ReceiveTimeout = 5000;
			byte[] received = new byte[1];
			Assert.Equal(1, door.Receive(received));
			Assert.Equal((byte)'x', received[0]);
		}
	}

	[Theory]
	[InlineData(nameof(LorledorFileTransfer.SendFileWithSexyz))]
	[InlineData(nameof(LorledorFileTransfer.SendFile))]
	[InlineData(nameof(LorledorFileTransfer.SendFileWithSexyZAsync))]
	[InlineData(nameof(LorledorFileTransfer.SendFileWithSexyZAsyncBatch))]
	public async Task SexyzSendOnTheDoorConnectionArrivesWhole(string send)
	{
		using var session = new DoorSession();
		string[] files = { MakeFile("first.bin"), MakeFile("second.bin") };
		Task<int> rz = Rz(session.Caller.Client);
		Func<Task<bool>> call = send switch
		{
			nameof(LorledorFileTransfer.SendFileWithSexyz) => () => Task.FromResult(LorledorFileTransfer.SendFileWithSexyz(files[0])),
			nameof(LorledorFileTransfer.SendFile) => () => Task.FromResult(LorledorFileTransfer.SendFile(files[0])),
			nameof(LorledorFileTransfer.SendFileWithSexyZAsync) => () => LorledorFileTransfer.SendFileWithSexyZAsync(files[0], Door.ConnectionStream),
			_ => () => LorledorFileTransfer.SendFileWithSexyZAsyncBatch(files.ToList(), Door.ConnectionStream)
		};
		Assert.True(await Bounded(call));
		await AssertArrived(rz, send.EndsWith("Batch") ? files : files[..1]);

		// The door still waits for the caller's keys after the send.
		Task<char?> key = Task.Run(Door.ReadKey);
		await Task.Delay(200);
		session.Send("x");
		Assert.Equal('x', await key.WaitAsync(TimeSpan.FromSeconds(5)));
	}

	[Theory]
	[InlineData(nameof(LorledorFileTransfer.SendFileWithLrzsz))]
	[InlineData(nameof(LorledorFileTransfer.SendFileWithLrzszBatch))]
	public async Task LrzszSendOnStandardInputAndOutputArrivesWhole(string send)
	{
		var (door, caller) = DoorSession.Connect();
		using (door)
		using (caller)
		{
			string[] files = { MakeFile("first.bin"), MakeFile("second.bin") };
			Task<int> rz = Rz(caller.Client);
			// The connection is the door's standard input and output for the call, as on a Linux BBS.
			int input = dup(0), output = dup(1);
			dup2((int)door.Handle, 0);
			dup2((int)door.Handle, 1);
			bool sent;
			try
			{
				sent = await Bounded(() => send == nameof(LorledorFileTransfer.SendFileWithLrzsz)
					? LorledorFileTransfer.SendFileWithLrzsz(files[0])
					: LorledorFileTransfer.SendFileWithLrzszBatch(files.ToList()));
			}
			finally
			{
				dup2(input, 0);
				dup2(output, 1);
				close(input);
				close(output);
			}
			Assert.True(sent);
			await AssertArrived(rz, send.EndsWith("Batch") ? files : files[..1]);
		}
	}

	[Fact]
	public async Task MissingFileEndsInTransferFailedAndAKey()
	{
		using var session = new DoorSession();
		Task<bool> sent = Bounded(() => LorledorFileTransfer.SendFileWithSexyZAsync(Path.Combine(_folder, "missing.bin"), Door.ConnectionStream));

		session.ReceiveUntil("Transfer failed sz: cannot open");
		session.Send("x");
		Assert.False(await sent);
	}

	public void Dispose() => Directory.Delete(_folder, true);

	/// <summary>
	/// Runs the send on the thread pool, failing the test if it takes over a minute.
	/// </summary>
	private static Task<bool> Bounded(Func<Task<bool>> send) => Task.Run(send).WaitAsync(TimeSpan.FromSeconds(60));

	/// <summary>
	/// A file of random bytes (every byte value, so ZMODEM escaping is crossed) in the send folder.
	/// </summary>
	private string MakeFile(string name)
	{
		string path = Path.Combine(Directory.CreateDirectory(Path.Combine(_folder, "send")).FullName, name);
		byte[] bytes = new byte[40000];
		Random.Shared.NextBytes(bytes);
		File.WriteAllBytes(path, bytes);
		return path;
	}

	/// <summary>
	/// Runs rz in the receive folder with the socket pumped to its input and from its output, and
	/// gives its exit code; it is killed after 30 seconds.
	/// </summary>
	private Task<int> Rz(Socket socket) => Task.Run(async () =>
	{
		var start = new ProcessStartInfo("rz", "-b -y")
		{
			WorkingDirectory = Directory.CreateDirectory(Path.Combine(_folder, "receive")).FullName,
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true
		};
		using var rz = Process.Start(start);
		Task<string> errors = rz.StandardError.ReadToEndAsync();
		_ = rz.StandardOutput.BaseStream.CopyToAsync(new NetworkStream(socket, false));
		Task input = Task.Run(() =>
		{
			byte[] buffer = new byte[65536];
			try
			{
				while (!rz.HasExited)
				{
					if (socket.Poll(100000, SelectMode.SelectRead))
					{
						int count = socket.Receive(buffer);
						if (count == 0)
						{
							break;
						}
						rz.StandardInput.BaseStream.Write(buffer, 0, count);
						rz.StandardInput.BaseStream.Flush();
					}
				}
			}
			catch (Exception)
			{
				// rz or the connection has gone.
			}
		});
		using var timeout = new CancellationTokenSource(30000);
		try
		{
			await rz.WaitForExitAsync(timeout.Token);
		}
		catch (OperationCanceledException)
		{
			rz.Kill();
			Assert.Fail("rz did not finish: " + await errors);
		}
		await input;
		return rz.ExitCode;
	});

	private async Task AssertArrived(Task<int> rz, params string[] files)
	{
		Assert.Equal(0, await rz);
		foreach (string file in files)
		{
			Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(_folder, "receive", Path.GetFileName(file))));
		}
	}

	[DllImport("libc", SetLastError = true)]
	private static extern int dup(int fd);

	[DllImport("libc", SetLastError = true)]
	private static extern int dup2(int fd, int fd2);

	[DllImport("libc", SetLastError = true)]
	private static extern int close(int fd);
}
