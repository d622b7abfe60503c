/*
 * Two data holders: event arguments that carry an array of compiler errors, and a record of a
 * G-code's name, help text, example and Par array.
 */
using System;

namespace UsGcodeEditor
{
    public class CompileErrorsCs : EventArgs
    {
        private UsWork.IsoUs.UsErrorCompiler[] _Err;
        public CompileErrorsCs(UsWork.IsoUs.UsErrorCompiler[] Err)
        { 
            _Err = Err;
        }
        public UsWork.IsoUs.UsErrorCompiler[] Errors { get { return _Err; } }
    }

    public class GcodeHelp
    {
        public string Name { get; set; }
        public string Help { get; set; }
        public string Example { get; set; }
        public string[] Par;
    }
}
