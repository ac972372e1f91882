using LMControl.sim;


namespace LMControlV2
{
    /// <summary>
    /// Link to a simulated module, used to drive the LEDs and read pulse and voltage.
    /// </summary>
    public interface SimConnection
    {
        /// <summary>
        /// Schaltet LED 1-6 ein
        /// </summary>
        /// <param name="nr">LED 1-6</param>
        void setLEDOn(int nr);
        /// <summary>
        /// Schaltet LED 2-6 aus
        /// </summary>
        /// <param name="nr">LED 2-6</param>
        void setLEDOff(int nr);
        /// <summary>
        /// Liefert die aktuelle Frequenz der LED als Flackerperiode in ms
        /// </summary>
        int getPulse();
        /// <summary>
        /// Liefert den aktuell eingestellten Pegel des Strom ADC an den LEDs in mV
        /// </summary>
        int getVoltage();
        /// <summary>
        /// Setzt einen SimListener
        /// </summary>
        void setSimListener(SimListener l);
        /// <summary>
        /// true on=communication mode
        /// false off=edit mode
        /// </summary>
        bool isRXOn();
    }
}
