using System.Collections.Generic;

namespace LMControlV2
{
    /// <summary>
    /// Finds the ModuleInfo of a module by its ident byte.
    /// </summary>
    public class ModuleFinder
    {
        private Dictionary<byte, ModuleInfo> modules = new Dictionary<byte, ModuleInfo>();

        public ModuleFinder()
        {
            ModuleInfo[] known = { new LM4(), new LM5() };
            foreach (ModuleInfo info in known)
            {
                this.modules.Add(info.getIdent(), info);
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown ident.
        /// </summary>
        public ModuleInfo find(byte ident)
        {
            return this.modules[ident];
        }
    }
}
