using System.Drawing;

namespace LMControlV2
{
    /// <summary>
    /// Describes one kind of module: its ident, its settings layout and what it can do.
    /// </summary>
    public interface ModuleInfo
    {
        byte getIdent();
        string getName();
        int getChannelCount();
        int getMaxModes();
        /// <summary>
        /// Settings bytes without ident and checksum.
        /// </summary>
        int getDataCount();
        string[] getChannelOptions();
        Color[] getChannelColors();
        bool hasLipoWarn();
        bool canReadPulse();
        decimal getMaxVolt();
        decimal getMinVolt();
        ChecksumGenerator getChecksumGen();
        bool hasUserSeqs();
        UserSeqInfo getUserSeqInfo();
        bool isHalfDuplex();
    }
}
