/*
 * Tracks an on/off flag per output and converts between that array and a byte bit mask in which
 * bit i mirrors output i; set(byte) unpacks a mask and get() packs one.
 */
using System;

namespace LMControlV2
{
    class ModeMap
    {
        private bool[] outputs;

        public ModeMap(int outputCount)
        {
            this.outputs = new bool[outputCount];
        }

        public bool isActive(int output)
        {
            if (output < 0 || output >= this.outputs.Length)
                throw new IndexOutOfRangeException("Mode not exists");
            return this.outputs[output];
        }

        public void set(int output, bool active)
        {
            this.outputs[output] = active;
        }

        public void set(byte modes)
        {
            for (int i = 0; i < outputs.Length; i++)
            {
                // Example: modes 5 (binary 101) with three outputs turns outputs 0 and 2 on and
                // output 1 off; outputs at index 8 or above always become false.
                this.outputs[i] = (modes & (1 << i)) > 0;
            }
        }

        public byte get()
        {
            byte modes = 0;
            for (int i = 0; i < outputs.Length; i++)
            {
                // An active output at index 8 or above adds nothing, because (byte)(1 << 8) is 0.
                if (this.outputs[i])
                    modes |= (byte)(1 << i);
            }
            return modes;
        }

        public byte getOutputCount()
        {
            return (byte)outputs.Length;
        }

        public override string ToString()
        {
            string str = "";
            for (int i = 0; i < outputs.Length; i++)
            {
                // Each output appends its own separator, so the text ends with a trailing " - ".
                if (this.outputs[i])
                    str += "AN - ";
                else
                    str += "AUS - ";
            }
            return str;
        }
    }
}
