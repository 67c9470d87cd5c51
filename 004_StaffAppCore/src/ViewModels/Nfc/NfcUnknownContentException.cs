/*
 * Declares two parameterless exception types that carry no extra state and differ only by type.
 */
using System;

namespace StaffApp.Core.ViewModels.Nfc
{
  public class NoNdefMessageOnTagException : Exception
  {
    public NoNdefMessageOnTagException()
    {
    }
  }

  public class UnknownContentsOnTagException : Exception
  {
    public UnknownContentsOnTagException()
    {
    }
  }
}
