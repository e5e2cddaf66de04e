/*
 * An Exception carrying only a message; its internal constructor limits creation to this assembly.
 */
using System;

public class VersionManagerException : Exception
{
  internal VersionManagerException(string message)
    : base(message)
  {
  }
}
