using System;

namespace Compiler.Code {
    /// <summary>
    /// This Interface must be implemented form class as scanner for
    /// handling parsing operation and output of result
    /// </summary>
    public interface Itokens {
        /// <summary>
        /// Add a element to result interface
        /// </summary>
        /// <param name="val">The element</param>
        void Add(Object val);
        /// <summary>
        /// Close the result interface
        /// </summary>
        void Close();
    }

    /// <summary>
    /// This interface is a lock for implementing Extension
    /// </summary>
    public interface IExtension {
        /// <summary>
        /// Manage everything when a G1000 is nested in G1 line
        /// </summary>
        /// <param name="Parser">Use the Execute loaded in Parser</param>
        /// <param name="DotG1000">Manage dot</param>
        void ParseG1000(Parser Parser, int DotG1000);

        /// <summary>
        /// Manage G codes for extension
        /// </summary>
        /// <param name="Parser">Use the Execute loaded in Parser</param>
        void RedeCodeG(Parser Parser);
    }

}
