/*
 * Sends files to the connected caller by running an external ZMODEM sender and waiting for it to
 * finish. The sender is lrzsz's sz on the console, sexyz.exe from the program folder given the
 * socket handle from Door.DropInfo, or an sz whose pipes this class relays to a Socket itself.
 * Each method counts a zero exit code as success. Most of them catch exceptions, show the message
 * on screen row 22, append the details to ex.log and wait for a key.
 */
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;

namespace EvroLio
{
    public static class LorledorFileTransfer
    {
        /// <summary>
        /// Batch send through sz with no redirection, so sz inherits the door's console streams for
        /// the protocol. Null or empty names are skipped, and a null list throws inside the try and
        /// yields false.
        /// </summary>
        public static async Task<bool> SendFileWithLrzszBatch(List<string> files)
        {
            bool result = true;

            try
            {
                var startInfo = new ProcessStartInfo
                {
                    FileName = "sz",
                    // NOTE: Make sure all flags needed are here to cover the different bbs software out there.
                    ArgumentList = { "-e", "--append", "--rename", "-y", "--delay-startup", "1", "--zmodem" },
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                foreach (var file in files)
                {
                    if (!string.IsNullOrEmpty(file))
                        startInfo.ArgumentList.Add(file);
                }

                using (var process = Process.Start(startInfo))
                {
                    if (process == null)
                    {
                        throw new InvalidOperationException("Failed to start process.");
                    }

                    // Clear any buffered output
                    Console.Out.Flush();
                    Console.Error.Flush();

                    // WaitForExit blocks the calling thread; only the later delay is asynchronous.
                    process.WaitForExit();

                    // A fixed 8 second pause on every path that reaches it, success included,
                    // before the exit code is checked.
                    await Task.Delay(8000);

                    if (process.ExitCode != 0)
                    {
                        // Row 22 is cleared and the cursor put back at its start before the
                        // message; ReadKey keeps the message on screen until the caller presses a
                        // key.
                        Door.GotoXY(1, 22);
                        Door.ClrEol();
                        Door.GotoXY(1, 22);
                        Door.Write($"Transfer failed process.ExitCode: {process.ExitCode}");
                        Door.ReadKey();
                        result = false;
                    }

                    return result;
                }
            }
            catch (Exception ex)
            {
                result = false;
                Door.GotoXY(1, 22);
                Door.ClrEol();
                Door.GotoXY(1, 22);
                Door.Write($"Program Error: {ex.Message}");
                // The log path is relative, so ex.log lands in the process's current directory.
                File.AppendAllText("ex.log", ex.ToString() + Environment.NewLine);
                Door.ReadKey();
            }

            return result;
        }

        /// <summary>
        /// Sends one file in binary ZMODEM. Only sz's output is redirected, so sz reads the
        /// caller's replies from the inherited input while its output is copied here. If Start
        /// returns null, the null dereference is caught and the result is false.
        /// </summary>
        public static async Task<bool> SendFileWithLrzsz(string path)
        {
            bool result = true;

            try
            {
                var startInfo = new ProcessStartInfo();
                startInfo.FileName = "sz";
                startInfo.ArgumentList.Add("-b");
                startInfo.ArgumentList.Add("--zmodem");
                if (!string.IsNullOrEmpty(path))
                    startInfo.ArgumentList.Add(path);
                startInfo.RedirectStandardOutput = true;
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;

                using (var process = Process.Start(startInfo))
                {
                    // Directly pipe output to Console's standard output.
                    process.StandardOutput.BaseStream.CopyTo(Console.OpenStandardOutput());

                    // CopyTo returns once sz closes its output, so all transfer data has been
                    // passed on by this point.
                    process.WaitForExit();

                    if (process.ExitCode != 0)
                    {
                        Door.GotoXY(1, 22);
                        Door.ClrEol();
                        Door.GotoXY(1, 22);
                        Door.Write($"Transfer failed process.ExitCode: {process.ExitCode}");
                        Door.ReadKey();
                        result = false;
                    }

                    return result;
                }
            }
            catch (Exception ex)
            {
                result = false;
                Door.GotoXY(1, 22);
                Door.ClrEol();
                Door.GotoXY(1, 22);
                Door.Write($"Program Error: {ex.Message}");
                File.AppendAllText("ex.log", ex.ToString() + Environment.NewLine);
                Door.ReadKey();
            }

            return result;
        }

        /// <summary>
        /// Passes the socket handle number from Door.DropInfo to sexyz on its command line. Nothing
        /// is redirected and nothing is caught, so a missing sexyz.exe throws to the caller. A null
        /// path becomes an empty argument instead of being left out.
        /// </summary>
        public static bool SendFileWithSexyz(string filePath)
        {
            var psi = new ProcessStartInfo
            {
                FileName = System.IO.Path.Combine(ProcessUtils.StartupPath, "sexyz.exe"),
                ArgumentList = { "-8", "-y", $"{Door.DropInfo.SocketHandle}", "sz", filePath ?? string.Empty },
                UseShellExecute = false,
                RedirectStandardOutput = false,
                RedirectStandardError = false,
                RedirectStandardInput = false,
                CreateNoWindow = true
            };


            using (var process = Process.Start(psi))
            {
                process.WaitForExit();

                // After the 250 ms pause, a single carriage return is written to the door's
                // connection before the exit code decides the result.
                Thread.Sleep(250);

                var stream = Door.ConnectionStream;
                stream.WriteByte((byte)'\r');
                stream.Flush();

                return (process.ExitCode == 0);
            }
        }

        /// <summary>
        /// Batch sexyz send with both output pipes redirected, so its messages stay off the
        /// caller's screen and stderr can be shown on failure.
        /// </summary>
        public static async Task<bool> SendFileWithSexyZAsyncBatch(List<string> files, Stream userOutput, CancellationToken ct = default)
        {
            bool result = true;

            try
            {
                var psi = new ProcessStartInfo
                {
                    FileName = System.IO.Path.Combine(ProcessUtils.StartupPath, "sexyz.exe"),
                    ArgumentList = { "-8", "-y", $"{Door.DropInfo.SocketHandle}", "sz" },
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };
                foreach (var file in files)
                {
                    if (!string.IsNullOrEmpty(file))
                        psi.ArgumentList.Add(file);
                }

                // Clear any buffered output
                Console.Out.Flush();
                Console.Error.Flush();
                // Blocks the thread for one second after flushing, before sexyz starts.
                Thread.Sleep(1000);

                using (var process = Process.Start(psi))
                {
                    if (process == null)
                    {
                        throw new InvalidOperationException("Failed to start process.");
                    }

                    // Stdout is drained asynchronously while stderr is read to its end, so neither
                    // pipe can fill and stall sexyz. Both reads finish only when sexyz closes the
                    // pipes.
                    Task<string> outputRead = process.StandardOutput.ReadToEndAsync();
                    string error = process.StandardError.ReadToEnd();
                    string output = await outputRead;
                    process.WaitForExit();

                    // A fixed 6 second pause on every path that reaches it, before the exit code
                    // is checked.
                    await Task.Delay(6000);

                    if (process.ExitCode != 0)
                    {
                        Door.GotoXY(1, 22);
                        Door.ClrEol();
                        Door.GotoXY(1, 22);
                        // The message carries sexyz's full stderr text and its exit code.
                        Door.Write($"Transfer failed {error}, code: {process.ExitCode}");
                        Door.ReadKey();
                        result = false;
                    }

                    return result;
                }
            }
            catch (Exception ex)
            {
                // sleep to allow potential left over data from the transfer to clear before we print error message
                Thread.Sleep(1000);

                result = false;
                Door.GotoXY(1, 22);
                Door.ClrEol();
                Door.GotoXY(1, 22);
                Door.Write($"Program Error: {ex.Message}");
                File.AppendAllText("ex.log", ex.ToString() + Environment.NewLine);
                Door.ReadKey();
            }

            return result;
        }

        /// <summary>
        /// Single-file form of the batch method, without the start delay. If Start returns null,
        /// the null dereference lands in the catch block and the method returns false.
        /// </summary>
        public static async Task<bool> SendFileWithSexyZAsync(string filePath, Stream userOutput, CancellationToken ct = default)
        {
            bool result = true;

            try
            {
                var psi = new ProcessStartInfo
                {
                    FileName = System.IO.Path.Combine(ProcessUtils.StartupPath, "sexyz.exe"),
                    ArgumentList = { "-8", "-y", $"{Door.DropInfo.SocketHandle}", "sz" },
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };
                if (!string.IsNullOrEmpty(filePath))
                    psi.ArgumentList.Add(filePath);


                using (var process = Process.Start(psi))
                {
                    Task<string> outputRead = process.StandardOutput.ReadToEndAsync();
                    string errorData = process.StandardError.ReadToEnd();
                    string outputData = await outputRead;
                    process.WaitForExit();

                    // A short pause on every path; a failure waits one more second before the
                    // message, as the catch block does.
                    Thread.Sleep(250);

                    if (process.ExitCode != 0)
                    {
                        // sleep to allow potential left over data from the transfer to clear before we print error message
                        Thread.Sleep(1000);
                        Door.GotoXY(1, 22);
                        Door.ClrEol();
                        Door.GotoXY(1, 22);
                        Door.Write($"Transfer failed {errorData}");
                        Door.ReadKey();
                        result = false;
                    }

                    return result;
                }
            }
            catch (Exception ex)
            {
                // sleep to allow potential left over data from the transfer to clear before we print error message
                Thread.Sleep(1000);

                result = false;
                Door.GotoXY(1, 22);
                Door.ClrEol();
                Door.GotoXY(1, 22);
                Door.Write($"Program Error: {ex.Message}");
                File.AppendAllText("ex.log", ex.ToString() + Environment.NewLine);
                Door.ReadKey();
            }

            return result;
        }

        /// <summary>
        /// Same launch as SendFileWithSexyz, but after the pause it logs any bytes waiting on the
        /// connection before sending CR LF.
        /// </summary>
        public static bool SendFile(string filePath)
        {
            var psi = new ProcessStartInfo
            {
                FileName = System.IO.Path.Combine(ProcessUtils.StartupPath, "sexyz.exe"),
                ArgumentList = { "-8", "-y", $"{Door.DropInfo.SocketHandle}", "sz", filePath ?? string.Empty },
                UseShellExecute = false,
                RedirectStandardOutput = false,
                RedirectStandardError = false,
                RedirectStandardInput = false,
                CreateNoWindow = true
            };


            using (var process = Process.Start(psi))
            {
                process.WaitForExit();

                Thread.Sleep(300); // delay to allow transfer buffer to flush/clear
                // Reading the bytes for the log also consumes them, so they are gone from the
                // connection before the door reads input again.
                LogPostZmodemBytes(Door.ConnectionStream);

                var stream = Door.ConnectionStream;
                var newLine = Encoding.ASCII.GetBytes("\r\n");
                stream.Write(newLine, 0, newLine.Length);
                stream.Flush();
                
                return (process.ExitCode == 0);
            }
        }

        /// <summary>
        /// Reads at most byteCount bytes once and appends them as hex to postzmodem.log; for
        /// example, bytes 13 and 10 become "0D 0A ". A NetworkStream with data waiting is read
        /// directly. Any other readable stream, including a NetworkStream with nothing waiting,
        /// gets a 50 ms timeout that is restored afterwards, and a timeout leaves the dump empty.
        /// </summary>
        public static void LogPostZmodemBytes(Stream socket, int byteCount = 200)
        {
            byte[] buffer = new byte[byteCount];
            int read = 0;

            if (socket.CanRead && socket is NetworkStream ns && ns.DataAvailable)
            {
                read = ns.Read(buffer, 0, byteCount);
            }
            else if (socket.CanRead)
            {
                int readTimeout = socket.ReadTimeout;
                socket.ReadTimeout = 50; // ms
                try { read = socket.Read(buffer, 0, byteCount); }
                catch { /* ignore timeout */ }
                socket.ReadTimeout = readTimeout;
            }

            var sb = new StringBuilder();
            sb.AppendLine("=== POST-ZMODEM SOCKET BYTES ===");

            // Only the bytes actually read are written, so an empty read logs just the two marker
            // lines around a blank line.
            for (int i = 0; i < read; i++)
                sb.Append(buffer[i].ToString("X2")).Append(' ');

            sb.AppendLine();
            sb.AppendLine("=== END ===");

            File.AppendAllText("postzmodem.log", sb.ToString());
        }

        /// <summary>
        /// Writes CR LF straight to a Socket rather than through Door.ConnectionStream.
        /// </summary>
        private static void SendPostZmodemNudge(Socket socket)
        {
            byte[] nudge = Encoding.ASCII.GetBytes("\r\n");
            socket.Send(nudge, 0, nudge.Length, SocketFlags.None);
        }

        /// <summary>
        /// Runs the sz at szPath with all three standard streams redirected and relays them itself:
        /// socket to stdin, stdout to socket, and stderr to the door's own error output. No
        /// exception is caught here, so a null Process or a socket error after the transfer reaches
        /// the caller. Cancelling ct stops the pumps and makes the final delay throw.
        /// </summary>
        public static async Task<bool> SendFileRawSocketAsync(string filePath, Socket socket, string szPath, CancellationToken ct = default)
        {
            var psi = new ProcessStartInfo
            {
                FileName = szPath,
                ArgumentList = { "-8", "-b", filePath ?? string.Empty }, // binary zmodem
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                CreateNoWindow = true
            };

            using var proc = Process.Start(psi);
            var stdout = proc.StandardOutput.BaseStream;
            var stderr = proc.StandardError.BaseStream;
            var stdin = proc.StandardInput.BaseStream;

            // socket → sz, until sz has exited, so that the caller's later input stays on the socket
            var inPump = Task.Run(async () =>
            {
                var buf = new byte[4096];
                // Polls 100 ms at a time (100000 microseconds) instead of blocking in Receive, so
                // the loop rechecks HasExited and the token at least that often.
                while (!ct.IsCancellationRequested && !proc.HasExited)
                {
                    int n;
                    try { if (!socket.Poll(100000, SelectMode.SelectRead)) continue; n = socket.Receive(buf); } catch { break; }
                    // Zero bytes means the caller closed the connection.
                    if (n <= 0) break;
                    try
                    {
                        await stdin.WriteAsync(buf.AsMemory(0, n), ct);
                        await stdin.FlushAsync(ct);
                    }
                    catch { break; }
                }
                // Closing stdin gives sz end of input, whatever ended the loop.
                try { stdin.Close(); } catch { }
            }, ct);

            // sz → socket
            var outPump = Task.Run(async () =>
            {
                var buf = new byte[4096];
                // Ends when sz closes its output, which ReadAsync reports as 0 bytes, or on the
                // first read or send error.
                while (!ct.IsCancellationRequested)
                {
                    int n;
                    try { n = await stdout.ReadAsync(buf, 0, buf.Length, ct); } catch { break; }
                    if (n <= 0) break;
                    try { socket.Send(buf.AsSpan(0, n)); } catch { break; }
                }
            }, ct);

            // sz stderr → the door's standard error, kept out of the protocol stream on the socket
            var errPump = Task.Run(async () =>
            {
                var buf = new byte[4096];
                var doorError = Console.OpenStandardError();
                while (!ct.IsCancellationRequested)
                {
                    int n;
                    try { n = await stderr.ReadAsync(buf, 0, buf.Length, ct); } catch { break; }
                    if (n <= 0) break;
                    try { doorError.Write(buf, 0, n); } catch { break; }
                }
            }, ct);

            // The output pumps finish when sz closes its pipes. inPump is awaited last because its
            // loop stops only after sz exits, on cancellation, or when the socket closes.
            await Task.WhenAll(outPump, errPump);
            proc.WaitForExit();
            await inPump;

            // After 300 ms a single space is sent on the socket; the exit code alone decides the
            // result.
            await Task.Delay(300, ct);
            byte[] nudge = new byte[] { (byte)' ' };
            socket.Send(nudge);
            
            return proc.ExitCode == 0;
        }
    }
}
