namespace LMControl
{
    /// <summary>
    /// Settings of the serial connection to a module.
    /// </summary>
    public class CommConfig
    {
        public string portname;
        public int baud;
        public int delay_ms;
        /// <summary>
        /// When on, the bytes sent come back as an echo and are discarded before the reply.
        /// </summary>
        public bool halfduplex;
    }
}
