/*
 * Tests the command line by calling Program.Main in the same process, with console output swapped
 * for each call. The tests work on settings files in a temporary folder and on two lmdevice.py
 * processes, one for ident 10 on ttyLM4 and one for ident 14 on ttyLM5. StandIns collects the
 * processes' stdout lines so that tests can wait for the line a device prints after a command.
 * Parallel runs are off because tests swap the global Console writers and share the processes and
 * files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

using LMControlV2;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the module stand-in of stubs/ as an LM4 (ttyLM4) and an LM5 (ttyLM5) in a folder of
/// its own.
/// </summary>
public class StandIns : IDisposable
{
    /// <summary>
    /// A new GUID per fixture keeps the folder unique, and Dispose deletes it.
    /// </summary>
    public readonly string dir = Path.Combine(Path.GetTempPath(), "lmcontrol-" + Guid.NewGuid().ToString("N"));
    private readonly List<Process> processes = new List<Process>();
    public readonly List<string> lines = new List<string>();

    public StandIns()
    {
        Directory.CreateDirectory(this.dir);
        // The loop walks up the parent folders from the test binaries until one contains
        // stubs/lmdevice.py.
        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "stubs", "lmdevice.py"))) root = Path.GetDirectoryName(root);
        foreach (string ident in new[] { "10", "14" })
        {
            Process p = new Process();
            p.StartInfo = new ProcessStartInfo("python3", Path.Combine(root, "stubs", "lmdevice.py") + " " + port(ident) + " " + ident);
            p.StartInfo.RedirectStandardOutput = true;
            // The handler runs on another thread, so every access to lines takes the lock.
            p.OutputDataReceived += (sender, e) => { if (e.Data != null) lock (this.lines) this.lines.Add(e.Data); };
            p.Start();
            p.BeginOutputReadLine();
            this.processes.Add(p);
            // The code waits for each process's "ready" line, so both ports exist before any test
            // runs.
            waitFor("ready " + port(ident));
        }
    }

    public string port(string ident)
    {
        return Path.Combine(this.dir, ident == "10" ? "ttyLM4" : "ttyLM5");
    }

    public void waitFor(string line)
    {
        // 100 checks 50 ms apart allow about 5 seconds before the test fails.
        for (int i = 0; i < 100; i++)
        {
            lock (this.lines) if (this.lines.Contains(line)) return;
            Thread.Sleep(50);
        }
        Assert.Fail("the stand-in did not print: " + line);
    }

    public void Dispose()
    {
        foreach (Process p in this.processes) p.Kill();
        Directory.Delete(this.dir, true);
    }
}

public class CommandTests : IClassFixture<StandIns>
{
    private readonly StandIns stands;
    private string err;

    public CommandTests(StandIns stands)
    {
        this.stands = stands;
    }

    /// <summary>
    /// Runs Main and returns its exit code; out gets what it printed, err what it printed to stderr.
    /// </summary>
    private int run(out string output, params string[] args)
    {
        // Fresh writers for each call mean that output and err hold only this call's text.
        StringWriter o = new StringWriter(), e = new StringWriter();
        TextWriter oldOut = Console.Out, oldErr = Console.Error;
        Console.SetOut(o);
        Console.SetError(e);
        try
        {
            return Program.Main(args);
        }
        finally
        {
            Console.SetOut(oldOut);
            Console.SetError(oldErr);
            // These are set in finally, so they are filled whatever Main returns.
            output = o.ToString();
            this.err = e.ToString();
        }
    }

    private string file(string name)
    {
        return Path.Combine(this.stands.dir, name);
    }

    /// <summary>
    /// A settings file of the ident: channels 1 to 6, modes 1 to 6, then 23 bytes 200 to 222.
    /// </summary>
    private byte[] sample(string path, byte ident)
    {
        byte[] b = new byte[30];
        b[0] = ident;
        // Worked values: i = 1..12 gives (i-1)%6+1, which is 1..6 twice. i = 13..29 gives 187+i,
        // which is 200..216.
        for (int i = 1; i < 30; i++) b[i] = (byte)(i <= 12 ? (i - 1) % 6 + 1 : 187 + i);
        File.WriteAllBytes(path, b);
        return b;
    }

    [Fact]
    public void newSavesTheDefaultsOverALongerFile()
    {
        // A 100-byte file of 0xFF checks that writeConfig leaves exactly 30 bytes and no old tail.
        File.WriteAllBytes(file("new.set"), Enumerable.Repeat((byte)0xFF, 100).ToArray());
        Assert.Equal(0, run(out _, "new", "14", file("new.set")));
        // The expected file is ident 14 followed by 29 zero settings bytes.
        Assert.Equal(new byte[] { 14 }.Concat(new byte[29]), File.ReadAllBytes(file("new.set")));
    }

    [Fact]
    public void showPrintsNameChannelsAndModes()
    {
        sample(file("show.set"), 10);
        Assert.Equal(0, run(out string output, "show", file("show.set")));
        // Channel 0 holds sample byte 1.
        Assert.Contains("Light Module 4 (LM4)\nChannel 0: 1 (1)\n", output);
        // Mode 5 holds byte 6, which is binary 110. Bit 0 is printed first, so outputs 1 and 2
        // show AN.
        Assert.Contains("Mode 5: AUS - AN - AN - AUS - AUS - AUS - ", output);
    }

    [Fact]
    public void channelChangesOnlyItsByte()
    {
        byte[] b = sample(file("channel.set"), 14);
        Assert.Equal(0, run(out _, "channel", file("channel.set"), "2", "11"));
        // Offset 1 skips the ident byte, so channel 2 is file byte 3.
        b[1 + 2] = 11;
        Assert.Equal(b, File.ReadAllBytes(file("channel.set")));
    }

    [Fact]
    public void modeSwitchesOnlyItsOutput()
    {
        byte[] b = sample(file("mode.set"), 14);
        Assert.Equal(0, run(out _, "mode", file("mode.set"), "1", "3", "on"));
        Assert.Equal(0, run(out _, "mode", file("mode.set"), "0", "0", "off"));
        // Mode 1 holds 2, and switching output 3 on adds bit 8 to give 10. Mode 0 holds 1, and
        // output 0 is its only bit, so it becomes 0.
        b[1 + 6 + 1] |= 8;
        b[1 + 6 + 0] = 0;
        Assert.Equal(b, File.ReadAllBytes(file("mode.set")));
    }

    [Theory]
    [InlineData("10")]
    [InlineData("14")]
    public void putThenGetGivesTheSameSettings(string ident)
    {
        byte[] b = sample(file("put.set"), Byte.Parse(ident));
        Assert.Equal(0, run(out _, "put", this.stands.port(ident), file("put.set")));
        Assert.Equal(0, run(out _, "get", this.stands.port(ident), ident, file("got.set")));
        // The file written by "get" must match the one sent with "put" byte for byte, ident
        // included.
        Assert.Equal(b, File.ReadAllBytes(file("got.set")));
    }

    [Theory]
    [InlineData("10")]
    [InlineData("14")]
    public void resetClearsTheSettings(string ident)
    {
        sample(file("reset.set"), Byte.Parse(ident));
        Assert.Equal(0, run(out _, "put", this.stands.port(ident), file("reset.set")));
        Assert.Equal(0, run(out _, "reset", this.stands.port(ident), ident));
        Assert.Equal(0, run(out _, "get", this.stands.port(ident), ident, file("reset.set")));
        // The ident byte is skipped, and all 29 settings bytes must be zero after reset.
        Assert.Equal(new byte[29], File.ReadAllBytes(file("reset.set")).Skip(1));
    }

    [Fact]
    public void pulsePrintsThePeriod()
    {
        Assert.Equal(0, run(out string output, "pulse", this.stands.port("14"), "14"));
        Assert.Equal("1500", output.Trim());
    }

    [Theory]
    [InlineData("10")]
    [InlineData("14")]
    public void runAndStopReachTheModule(string ident)
    {
        foreach (string command in new[] { "run", "stop" })
        {
            // Clearing first makes waitFor match only the line logged for this command.
            lock (this.stands.lines) this.stands.lines.Clear();
            Assert.Equal(0, run(out _, command, this.stands.port(ident), ident));
            this.stands.waitFor("RUN/STOP: " + (command == "run" ? "running" : "stopped") + ", ACK");
        }
    }

    [Theory]
    [InlineData("10")]
    [InlineData("14")]
    public void aShortSequenceComesBackPaddedWithZeros(string ident)
    {
        Assert.Equal(0, run(out _, "putseq", this.stands.port(ident), ident, "11", "101"));
        Assert.Equal(0, run(out string output, "getseq", this.stands.port(ident), ident));
        string[] lines = output.Trim().Split('\n');
        // Both modules list 16 channel options, so there are 16 lines.
        Assert.Equal(16, lines.Length);
        // "101" plus 197 zeros gives a 200-character sequence at index 11.
        Assert.Equal("11 User 2 101" + new string('0', 197), lines[11]);
    }

    [Fact]
    public void errorsGoToStderrAndExitWithOne()
    {
        File.WriteAllBytes(file("bad.set"), new byte[] { 3, 0, 0 });
        // Ident 3 is not a known module.
        Assert.Equal(1, run(out _, "show", file("bad.set")));
        Assert.Equal("Module (3) not found", this.err.Trim());
        File.WriteAllBytes(file("bad.set"), new byte[] { 14, 0, 0 });
        // A known ident with only two settings bytes is rejected as too short.
        Assert.Equal(1, run(out _, "show", file("bad.set")));
        Assert.Equal("file too short", this.err.Trim());
        sample(file("lm4.set"), 10);
        // An LM4 file sent to the LM5 port is refused.
        Assert.Equal(1, run(out _, "put", this.stands.port("14"), file("lm4.set")));
        Assert.StartsWith("Invalid answer", this.err);
        Assert.Equal(1, run(out _, "pulse", this.stands.port("10"), "10"));
        Assert.Equal("Wrong/No Answer", this.err.Trim());
        // No arguments at all prints usage to stdout and exits with 1.
        Assert.Equal(1, run(out string output));
        Assert.StartsWith("usage:", output);
    }
}
