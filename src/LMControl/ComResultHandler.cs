/*
 * Receives the outcome of a communication: the answer bytes or an exception.
 */
using System;

namespace LMControl
{
    public interface ComResultHandler
    {
        void comResultAvailable(byte[] data);
        void comResultError(Exception exception);
    }
}
