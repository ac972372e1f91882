/*
 * Wraps one serial port for request-and-answer exchanges. The port is opened with the name and
 * baud rate from the caller's settings. Each send clears stale input, writes the request, waits
 * the configured delay and returns whatever bytes have arrived by then. The answer's length
 * therefore depends on timing, not on any framing rule.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace LMControlV2
{
    class Communicator
    {
        private SerialPort serial;

        public Communicator()
        {
            serial = new SerialPort();
        }

        private void discardBytes(int count)
        {
            byte[] bb = new byte[count];
            serial.Read(bb, 0, Math.Min(count, serial.BytesToRead));
        }

        public void openPort(LMControl.CommConfig cfg)
        {
            serial.PortName = cfg.portname;
            serial.BaudRate = cfg.baud;
            serial.Open();
        }

        public void closePort()
        {
            serial.Close();
        }

        public bool portOpen() { return serial.IsOpen; }

        public byte[] send(byte[] data, int offset, int len, LMControl.CommConfig cfg)
        {
            serial.DiscardInBuffer();
            serial.Write(data, offset, len);
            Thread.Sleep(cfg.delay_ms);
            // In half-duplex mode the first len received bytes are dropped before the answer is
            // read.
            if (cfg.halfduplex) discardBytes(len);
            int bytesToRead = serial.BytesToRead;
            byte[] readBytes = new byte[bytesToRead];
            serial.Read(readBytes, 0, bytesToRead);
            return readBytes;
        }

        public byte[] send(byte cmd, LMControl.CommConfig cfg)
        {
            byte[] data = new byte[] { cmd };
            return send(data, 0, 1, cfg);
        }
    }
}
