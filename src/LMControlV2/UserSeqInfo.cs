namespace LMControlV2
{
    /// <summary>
    /// Describes user sequences of a model
    /// </summary>
    public interface UserSeqInfo
    {
        int getSeqCount();
        int getBitLen();
        /// <summary>
        /// Bytes needed for getBitLen bits, e.g. 200 bits give 25 bytes.
        /// </summary>
        int getByteCount();
        int getFirstUserSeqIndex();
    }
}
