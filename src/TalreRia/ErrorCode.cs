using System;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace TalreRia
{
    /// <summary>
    /// Error identifier carrying the caller's file and line, formatted as
    /// "code:system:module:line".
    /// </summary>
    public struct ErrorCode
    {
        public ErrorCode(Int32 code, [Optional, DefaultParameterValue(GameSystem.GAME_CLIENT)] GameSystem system)
            : this()
        {
            this.Code = code;
            this.System = system;

            // Frame 1 is the caller of this constructor; without debug symbols the file name is
            // null and the line 0, leaving Module empty.
            var stack = new global::System.Diagnostics.StackFrame(1,true);
            Module = global::System.IO.Path.GetFileNameWithoutExtension(stack.GetFileName());
            LineNumber = stack.GetFileLineNumber();
        }

        public Int32 Code { get; private set; }
        public GameSystem System { get; private set; }

        /// <summary>
        /// The class that initially threw the error,this field can be empty.
        /// </summary>
        public String Module { get; private set; }
        /// <summary>
        /// The line number this error was initialized on.
        /// </summary>
        public Int32 LineNumber { get; private set; }

        /// <summary>
        /// The class that system numeric value that the code belongs to
        /// </summary>
        private Int32 SystemId {get{ return (Int32)this.System; }}
        /// <summary>
        /// The class module to uppercase character sequence for quick identification on the server. if module is empty, value is '-1'
        /// </summary>
        private String ModuleId { get { return String.IsNullOrEmpty(Module) ?"-1" : Regex.Replace(Module, @"[^A-Z]", String.Empty) ; } }

        /// <summary>
        ///  Creates the string formatted for easier consumption by the server.
        /// </summary>
        /// <returns>String containing error code,system,module, and line number</returns>
        public override String ToString()
        {
            return String.Format("{0}:{1}:{2}:{3}", Code, SystemId, ModuleId, LineNumber);
        }
    }
}
