using System;

namespace LMControlV2
{
    /// <summary>
    /// An error of a module job, from the port, the module's answer or a settings file.
    /// </summary>
    public class ModuleException : Exception
    {
        public ModuleException(string message) : base(message)
        {
        }
    }
}
