using System;

namespace WelmeTec
{
    /// <summary>
    /// Carries a message meant to be shown to the user.
    /// </summary>
    public class WelmeTecException : Exception
    {
        public WelmeTecException() : base() { }
        public WelmeTecException(string s) : base(s) { }
    }
}
