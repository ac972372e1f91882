/*
 * Drives a light module over a serial link with single-byte commands, keeping the active module
 * description (info) and its settings (config) as shared state. The finder maps an ident byte to a
 * description whenever a configuration is read from a file or the device. openPort must succeed
 * first, because it stores the cfg that every device call passes on. Either createEmpty or a
 * successful read must set info before writing or sequence calls, all of which dereference it.
 * Failures surface as ModuleException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using LMControl;

namespace LMControlV2
{
    public class Module
    {
        /// <summary>
        /// Each request starts with one of these command bytes.
        /// </summary>
        const byte CMD_GET = 0x17;
        const byte CMD_PUT = 0x37;
        const byte CMD_RST = 0x5f;
        const byte CMD_PLS = 0x67;
        const byte CMD_GETSEQ = 0x78;
        const byte CMD_PUTSEQ = 0x7d;
        const byte CMD_RUNSTOP = 0x80;

        Communicator comm;
        ModuleInfo info;
        ModuleConfig config;
        ModuleFinder finder;
        /// <summary>
        /// Set only after a successful open, so device calls before that pass null settings.
        /// </summary>
        public CommConfig cfg;

        public Module(ModuleFinder finder)
        {
            this.finder = finder;
            comm = new Communicator();
            config = new ModuleConfig();
        }

        public void createEmpty(ModuleInfo info)
        {
            this.info = info;
            config.setToDefault(info);
        }

        public void openPort(CommConfig cfg)
        {
            try
            {
                comm.openPort(cfg);
                this.cfg = cfg;
            }
            catch (Exception e)
            {
                throw new ModuleException(e.Message);
            }
        }

        public void closePort()
        {
            try
            {
                comm.closePort();
            }
            catch (Exception e)
            {
                throw new ModuleException(e.Message);
            }
        }

        /// <summary>
        /// File format: the ident byte followed by the settings bytes, with no checksum.
        /// </summary>
        public void writeConfig(String path)
        {
            BinaryWriter writer = new BinaryWriter(new FileStream(path, FileMode.Create));
            writer.Write(getInfo().getIdent());
            // For LM4 or LM5 this writes 1 + 29 = 30 bytes in total.
            byte[] b = config.getAsByteList(getInfo()).ToArray<byte>();
            writer.Write(b, 0, b.Length);
            writer.Close();
        }

        public void readConfig(String path)
        {
            // Declared outside the try so the not-found message can include the ident that was
            // read.
            byte ident = 0;
            try
            {
                using BinaryReader reader = new BinaryReader(new FileStream(path, FileMode.Open));
                ident = reader.ReadByte();
                ModuleInfo newinfo = finder.find(ident);
                // Bytes past the expected data count are ignored.
                byte[] b = new byte[newinfo.getDataCount()];
                int count = reader.Read(b, 0, b.Length);
                // Info and config are replaced only after this check, so a short file leaves the
                // previous module untouched.
                if (count < newinfo.getDataCount()) throw new ModuleException("file too short");
                this.info = newinfo;
                config.set(b.ToList<byte>(), this.info);
                reader.Close();
            }
            catch (ModuleException me)
            {
                // Rethrown separately so the general catch below does not rewrap it.
                throw me;
            }
            catch (KeyNotFoundException)
            {
                // An unknown ident from the finder lookup is reported with its numeric value.
                throw new ModuleException("Module (" + ident + ") not found");
            }
            catch (Exception e)
            {
                throw new ModuleException(e.Message);
            }
        }

        public void readConfig()
        {
            try
            {
                // The answer frame is ident, settings bytes, checksum, with no command echo.
                byte[] d = comm.send(CMD_GET, cfg);
                if (d.Length < 1) throw new ModuleException("No Answer");

                //First data byte should be Ident
                byte ident = d[0];
                ModuleInfo newinfo = finder.find(ident);

                //then command bytes for channels, + 2 for ident and checksum
                int expLen = newinfo.getDataCount() + 2;

                if (d.Length != expLen)
                {
                    throw new ModuleException("Invalid data length (" + expLen + "!=" + d.Length + ")");
                }

                ChecksumGenerator crc = newinfo.getChecksumGen();
                byte exp = d.Last<byte>();
                List<byte> testcrc = d.ToList<byte>();
                testcrc.RemoveAt(testcrc.Count - 1); //remove CRC
                // The checksum covers the ident and the settings, but not the checksum byte
                // itself.
                byte act = crc.checksum(testcrc);
                if (act != exp)
                {
                    throw new ModuleException("Wrong CRC (" + exp + "!=" + act + ")");
                }

                // Drops the ident so only the 29 settings bytes reach config.
                testcrc.RemoveAt(0);
                this.info = newinfo;
                config.set(testcrc, this.info);
            }
            catch (ModuleException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new ModuleException(e.Message);
            }
        }

        public void writeConfig()
        {
            List<byte> b = config.getAsByteList(info);
            // The frame is built as ident + settings, then checksum, then the command byte in
            // front. The checksum therefore excludes CMD_PUT, and the LM4 frame is 32 bytes.
            b.Insert(0, info.getIdent());
            byte c = info.getChecksumGen().checksum(b);
            b.Add(c);
            b.Insert(0, CMD_PUT);
            try
            {
                byte[] ret = comm.send(b.ToArray<byte>(), 0, b.Count, cfg);
                if (ret.Length < 1) throw new ModuleException("No Answer");
                // Only the first answer byte is checked: 0x15 is a NAK, 0x06 is accepted, anything
                // else fails.
                byte ack = ret[0];
                if (ack == 0x15) throw new ModuleException("NAK received");
                else if (ack != 0x06) throw new ModuleException("Invalid answer (" + ack + ")");
            }
            catch (ModuleException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new ModuleException(e.Message);
            }
        }

        public void resetModule()
        {
            try
            {
                // A fixed second byte follows the reset command; the answer is checked like
                // writeConfig's.
                byte[] ba = comm.send(new byte[] { CMD_RST, 0x06 }, 0, 2, cfg);
                if (ba.Length < 1) throw new ModuleException("No Answer");
                byte ack = ba[0];
                if (ack == 0x15) throw new ModuleException("NAK received");
                else if (ack != 0x06) throw new ModuleException("Invalid answer (" + ack + ")");
            }
            catch (ModuleException me)
            {
                throw me;
            }
            catch (Exception e)
            {
                throw new ModuleException(e.Message);
            }
        }

        public byte[] readSequence(byte seqNr)
        {
            // Unlike the other device calls, this one has no try block, so communication errors
            // reach the caller without being wrapped.
            byte[] ba = comm.send(new byte[] { CMD_GETSEQ, seqNr }, 0, 2, cfg);
            int expLen = info.getUserSeqInfo().getByteCount() + 1;
            // With 25-byte sequences at least 26 bytes are needed. Longer answers are accepted,
            // and the last byte is always taken as the checksum.
            if (ba.Length < expLen) throw new ModuleException("Answer too short ("+ba.Length+"<"+expLen+")");

            List<byte> list = ba.ToList<byte>();
            byte crc_act = list.Last<byte>();
            list.RemoveAt(list.Count - 1); //chop off crc
            byte crc_calc = info.getChecksumGen().checksum(list);
            if (crc_calc != crc_act) throw new ModuleException("Wrong CRC (" + crc_act + "!=" + crc_calc + ")");
            else return list.ToArray<byte>();
        }

        internal ModuleInfo getInfo() { return info; }

        internal ModuleConfig getConfig() { return config; }


        public UInt16 readPulse()
        {
            try
            {
                byte[] b = comm.send(CMD_PLS, cfg);
                if (b.Length < 3) throw new ModuleException("Wrong/No Answer");

                // The checksum over the whole answer, including its checksum byte, must come out
                // 0.
                byte check = info.getChecksumGen().checksum(b);
                if (check != 0) throw new ModuleException("Wrong CRC");

                if (b[2] == 0x02) //Status==pulse
                {
                    // The period is little-endian: b[0] = 0x10 and b[1] = 0x02 give 0x0210 = 528.
                    UInt16 period = b[1];
                    period <<= 8;
                    period += b[0];
                    return period;
                }
                else
                {
                    // Any other status reads as a period of 0.
                    return 0;
                }
            }
            catch (Exception e)
            {
                throw new ModuleException(e.Message);
            }
        }

        public void run(bool run)
        {
            try
            {
                byte[] cmd = new byte[] { CMD_RUNSTOP, 0 };
                if (run) cmd[1] = 1; else cmd[1] = 0;
                byte[] ret = comm.send(cmd, 0, 2, cfg);
                // The answer must be exactly the single byte 0x06.
                if (ret.Length != 1) throw new ModuleException("Invalid Answer");
                if (ret[0] != 0x06) throw new ModuleException("Invalid Answer");
            }
            catch (Exception e)
            {
                throw new ModuleException(e.Message);
            }
        }

        internal void writeSequence(byte nr, byte[] data)
        {
            List<byte> b = data.ToList<byte>();
            // The checksum covers only the sequence data, not the number or the command. A 25-byte
            // sequence yields a 28-byte frame.
            byte checksum = info.getChecksumGen().checksum(b);
            b.Insert(0, nr); //sequence nr
            b.Insert(0, CMD_PUTSEQ);
            b.Add(checksum);
            try
            {
                byte[] ret = comm.send(b.ToArray<byte>(), 0, b.Count, cfg);
                if (ret.Length < 1) throw new ModuleException("No Answer");
                byte ack = ret[0];
                if (ack == 0x15) throw new ModuleException("NAK received");
                else if (ack != 0x06) throw new ModuleException("Invalid answer (" + ack + ")");
            }
            catch (Exception e)
            {
                throw new ModuleException(e.Message);
            }
        }

        public void readAllSequences()
        {
            if (!info.hasUserSeqs())
            {
                return;
            }

            // Reads one sequence for every channel option index (16 for LM4/LM5), not only the
            // user ones.
            byte[][] seqs = new byte[info.getChannelOptions().Length][];
            for (int b = 0; b < info.getChannelOptions().Length; b++)
            {
                seqs[b] = readSequence((byte)b);
            }
            config.setSequences(seqs, info);
        }

        internal void writeAllSequences(CommConfig cfg)
        {
            if (!info.hasUserSeqs())
            {
                return;
            }
            // Writes only the user indices, from the first user index to the end of the options;
            // for LM4/LM5 that is 10..15, six writes.
            for (int b = info.getUserSeqInfo().getFirstUserSeqIndex(); b < info.getChannelOptions().Length; b++)
            {
                byte[] ba = config.getSequenceAsBytes(b);
                writeSequence((byte)b, ba);
            }
        }

        internal bool portIsOpen()
        {
            return comm.portOpen();
        }
    }
}
