/*
 * Argument guards that throw ArgumentNullException, with no parameter name, when a string is null
 * or empty or an object is null. The overloads without a DebugOutHandler build one over the
 * private WriteLine and forward to the overloads that take one. The params overloads check their
 * items in order and stop at the first failure. generateApplicationException writes an exception's
 * type and message to the debug output and rethrows it wrapped.
 */
using System;

namespace Fendavel.CommonUtils
{
  public static class ParameterTester
  {
    /// <summary>
    /// checks weatherthe string arguments are not null or empty.
    /// </summary>
    public static void TestStringArgumentsOnNullOrEmpty(params string[] args)
    {
      TestStringArgumentsOnNullOrEmpty(
        new DebugOutHandler(WriteLine), args);
    }

    public static void TestStringArgumentsOnNullOrEmpty(
                              DebugOutHandler debugOut,
                              params string[] args)
    {
      // Items are checked in order, so ("a", "", "b") throws on the second item and never reaches
      // "b"; a null args array makes foreach throw NullReferenceException.
      foreach (string arg in args)
      {
        // With one string argument this binds to the (DebugOutHandler, string) overload rather
        // than back to this params overload, so it does not recurse.
        TestStringArgumentsOnNullOrEmpty(debugOut, arg);
      }
    }

    public static void TestStringArgumentsOnNullOrEmpty(string arg)
    {
      TestStringArgumentsOnNullOrEmpty(new DebugOutHandler(WriteLine), arg);
    }

    public static void TestStringArgumentsOnNullOrEmpty(
                              DebugOutHandler debugOut, 
                              string arg)
    {
      // An empty string fails the same way as null.
      if (string.IsNullOrEmpty(arg))
      {
        throw new ArgumentNullException();
      }
    }

    /// <summary>
    /// checks whether the objects are not null.
    /// </summary>
    public static void TestObjectArgumentsOnNull(params object[] args)
    {
      TestObjectArgumentsOnNull(new DebugOutHandler(WriteLine), args);
    }

    public static void TestObjectArgumentsOnNull(
                              DebugOutHandler debugOut, 
                              params object[] args)
    {
      foreach (object arg in args)
      {
        // The object comes before the handler here; written as (debugOut, arg), the call would
        // bind to this same params overload in expanded form and recurse.
        TestObjectArgumentsOnNull(arg, debugOut);
      }
    }

    public static void TestObjectArgumentsOnNull(object arg)
    {
      TestObjectArgumentsOnNull(arg, new DebugOutHandler(WriteLine));
    }

    public static void TestObjectArgumentsOnNull(
                              object arg, 
                              DebugOutHandler debugOut)
    {
      if (null == arg)
      {
        throw new ArgumentNullException();
      }
    }

    public static void generateApplicationException(Exception e, 
                                                    bool assert, 
                                                    string message)
    {
      if (assert)
      {
        WriteLine( 
                                        "Catched exception of type: {0}, message: {1}", 
                                        e.GetType(), 
                                        e.Message);
      }
      else
      {
        WriteLine( 
                                "Catched exception of type: {0}, message: {1}", 
                                e.GetType(), 
                                e.Message);
      }
      // The method always ends by throwing: the caught exception becomes InnerException and
      // message becomes the new exception's message.
      throw new ApplicationException(message, e);
    }

    static void WriteLine(string message, params object[] args)
    {
      // Debug.WriteLine is compiled only into builds that define DEBUG, and args fill the {0}, {1}
      // placeholders of message.
      System.Diagnostics.Debug.WriteLine(message, args);
    }
  }
}
