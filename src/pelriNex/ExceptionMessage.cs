/*
 * Joins an exception's message with those of its inner exceptions, recursively, outermost first,
 * separated by newlines.
 */
using System;

namespace pelriNex
{
  internal class ExceptionMessage
  {
    internal static string GetExceptionMessage(Exception ex)
    {
      string retVal = ex.Message;

      if (ex.InnerException != null)
      {
        retVal += "\n" + GetExceptionMessage(ex.InnerException);
      }

      return retVal;
    }
  }
}
