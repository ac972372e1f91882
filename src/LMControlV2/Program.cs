/*
 * Runs one module job from the command line. Main builds a ModuleFinder and a Module and runs the
 * command in args[0]. It returns 0 on success and 1 for usage output or any exception, whose
 * message goes to stderr. File commands work through readConfig and writeConfig with a path. Port
 * commands first call openPort, which opens the serial port at a fixed 9600 baud with a 200 ms
 * delay. For most port commands, openPort first creates an empty configuration from the IDENT
 * argument. The finally block closes an open port however the command ended.
 */
using System;

using LMControl;

namespace LMControlV2
{
    /// <summary>
    /// The command line: one command per job of Module.
    /// </summary>
    class Program
    {
        /// <summary>
        /// This text is printed to stdout for an empty or unknown command.
        /// </summary>
        const string USAGE =
            "usage: LMControlV2 COMMAND ...   (IDENT: 10 = LM4, 14 = LM5)\n" +
            "  new IDENT FILE                  save the default settings of module IDENT\n" +
            "  show FILE                       print the settings in FILE\n" +
            "  channel FILE NR TYPE            set channel NR to TYPE (a channel option index)\n" +
            "  mode FILE MODE OUTPUT on|off    switch an output of a mode on or off\n" +
            "  get PORT IDENT FILE             read the module's settings into FILE\n" +
            "  put PORT FILE                   write the settings in FILE to the module\n" +
            "  reset PORT IDENT                reset the module\n" +
            "  pulse PORT IDENT                print the receiver pulse\n" +
            "  run PORT IDENT                  start the module\n" +
            "  stop PORT IDENT                 stop the module\n" +
            "  getseq PORT IDENT               print the module's sequences\n" +
            "  putseq PORT IDENT NR BITS       write BITS to sequence NR";

        internal static int Main(string[] args)
        {
            ModuleFinder finder = new ModuleFinder();
            Module module = new Module(finder);
            try
            {
                // Bad arguments are caught here too, so they end with exit code 1 and the message.
                // Missing arguments raise IndexOutOfRangeException, and non-numbers raise
                // FormatException.
                return runCommand(args, finder, module);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            finally
            {
                // File-only commands never open the port, hence the check.
                if (module.portIsOpen()) module.closePort();
            }
        }

        private static int runCommand(string[] args, ModuleFinder finder, Module module)
        {
            // With no arguments, command is "", which falls to the default case: usage and exit
            // code 1.
            string command = args.Length > 0 ? args[0] : "";
            switch (command)
            {
                case "new":
                    // IDENT is parsed as a decimal byte, and an unknown ident makes find throw
                    // KeyNotFoundException.
                    module.createEmpty(finder.find(Byte.Parse(args[1])));
                    module.writeConfig(args[2]);
                    return 0;
                case "show":
                    module.readConfig(args[1]);
                    Console.WriteLine(module.getInfo().getName());
                    Console.Write(module.getConfig().getChannels().ToString());
                    ModeMap[] modeMaps = module.getConfig().getModeMaps();
                    for (int i = 0; i < modeMaps.Length; i++)
                    {
                        Console.WriteLine("Mode " + i + ": " + modeMaps[i].ToString());
                    }
                    return 0;
                case "channel":
                    module.readConfig(args[1]);
                    // This sets channel NR to option index TYPE and writes back to the same file.
                    module.getConfig().getChannels().setType(Int32.Parse(args[2]), Int32.Parse(args[3]));
                    module.writeConfig(args[1]);
                    return 0;
                case "mode":
                    module.readConfig(args[1]);
                    // MODE indexes the mode maps, so an out-of-range MODE throws
                    // IndexOutOfRangeException. Any word other than "on" switches the output off.
                    module.getConfig().getModeMaps()[Int32.Parse(args[2])].set(Int32.Parse(args[3]), args[4] == "on");
                    module.writeConfig(args[1]);
                    return 0;
                case "get":
                    openPort(args, finder, module);
                    // readConfig without a path fills the configuration from the module over the
                    // port.
                    module.readConfig();
                    module.writeConfig(args[3]);
                    return 0;
                case "put":
                    // The file is read first and openPort gets no finder. No module is created
                    // from args, since args[2] is FILE here, and half duplex follows the module
                    // named by the file's ident.
                    module.readConfig(args[2]);
                    openPort(args, null, module);
                    module.writeConfig();
                    return 0;
                case "reset":
                    openPort(args, finder, module);
                    module.resetModule();
                    return 0;
                case "pulse":
                    openPort(args, finder, module);
                    Console.WriteLine(module.readPulse());
                    return 0;
                case "run":
                case "stop":
                    openPort(args, finder, module);
                    // One case serves both commands: run(true) for "run" and run(false) for
                    // "stop".
                    module.run(command == "run");
                    return 0;
                case "getseq":
                    openPort(args, finder, module);
                    module.readAllSequences();
                    string[] options = module.getInfo().getChannelOptions();
                    for (int i = 0; i < options.Length; i++)
                    {
                        // Each line is the option index, the option name and that sequence as a
                        // bit string.
                        Console.WriteLine(i + " " + options[i] + " " + module.getConfig().getUserSequences().getString(i));
                    }
                    return 0;
                case "putseq":
                    openPort(args, finder, module);
                    // All sequences are read first, so writeAllSequences sends the ones that were
                    // not named back unchanged.
                    module.readAllSequences();
                    module.getConfig().getUserSequences().setSequence(Int32.Parse(args[3]), args[4]);
                    module.writeAllSequences(module.cfg);
                    return 0;
                default:
                    Console.WriteLine(USAGE);
                    return 1;
            }
        }

        /// <summary>
        /// Opens args[1] as the port. With a finder, the module of ident args[2] is created first;
        /// half duplex follows the module that the Module holds.
        /// </summary>
        private static void openPort(string[] args, ModuleFinder finder, Module module)
        {
            // Here args[2] is IDENT, so this must run before getInfo() is used below.
            if (finder != null) module.createEmpty(finder.find(Byte.Parse(args[2])));
            CommConfig cfg = new CommConfig();
            cfg.portname = args[1];
            cfg.baud = 9600;
            cfg.delay_ms = 200;
            // getInfo() comes from createEmpty, or for "put" from the file read earlier.
            cfg.halfduplex = module.getInfo().isHalfDuplex();
            module.openPort(cfg);
        }
    }
}
