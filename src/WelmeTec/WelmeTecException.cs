/*
 * Application exception, thrown for example when a requested project is not found on a site; the
 * serialization constructor and GetObjectData let it be serialized like any Exception.
 */
using System;
using System.Runtime.Serialization;

namespace WelmeTec
{
  [Serializable()]
  public class WelmeTecException : Exception
  {
    public WelmeTecException() : base() { }
    public WelmeTecException(string message) : base(message) { }
    public WelmeTecException(string message, Exception innerException) : base(message, innerException) { }
    protected WelmeTecException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    public override void GetObjectData(SerializationInfo info, StreamingContext context) { base.GetObjectData(info, context); }
  }
}
