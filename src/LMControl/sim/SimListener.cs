/*
 * Callback contract notified when the simulated pulse or voltage changes.
 */
namespace LMControl.sim
{
    public interface SimListener
    {
        void pulseChanged();
        void voltageChanged();
    }
}
