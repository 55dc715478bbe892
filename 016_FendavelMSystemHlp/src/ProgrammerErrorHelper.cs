using System;

namespace Fendavel.MSystemHlp
{
  public static class ProgrammerErrorHelper
  {
    /// <summary>
    /// checks weatherthe string arguments are not null or empty.
    /// </summary>
    public static void TestStringArgumentsOnNullOrEmpty(params string[] args)
    {
      TestStringArgumentsOnNullOrEmpty(
        new OutputHelper.DebugOut(OutputHelper.WriteLine), args);
    }

    public static void TestStringArgumentsOnNullOrEmpty(
                              OutputHelper.DebugOut debugOut,
                              params string[] args)
    {
      foreach (string arg in args)
      {
        TestStringArgumentsOnNullOrEmpty(debugOut, arg);
      }
    }

    public static void TestStringArgumentsOnNullOrEmpty(string arg)
    {
      TestStringArgumentsOnNullOrEmpty(new OutputHelper.DebugOut(OutputHelper.WriteLine), arg);
    }

    /// <summary>
    /// The debugOut delegate is accepted but never called. An empty string also throws
    /// ArgumentNullException, with no parameter name.
    /// </summary>
    public static void TestStringArgumentsOnNullOrEmpty(
                              OutputHelper.DebugOut debugOut, 
                              string arg)
    {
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
      // The arguments go in (object, delegate) order, so the whole array is tested as one object
      // and individual null elements are not caught.
      TestObjectArgumentsOnNull(args, new OutputHelper.DebugOut(OutputHelper.WriteLine));
    }

    public static void TestObjectArgumentsOnNull(
                              OutputHelper.DebugOut debugOut, 
                              params object[] args)
    {
      // Null elements throw. A null args array itself throws NullReferenceException in the
      // foreach.
      foreach (object arg in args)
      {
        TestObjectArgumentsOnNull(arg, debugOut);
      }
    }

    public static void TestObjectArgumentsOnNull(object arg)
    {
      TestObjectArgumentsOnNull(arg, new OutputHelper.DebugOut(OutputHelper.WriteLine));
    }

    public static void TestObjectArgumentsOnNull(
                              object arg, 
                              OutputHelper.DebugOut debugOut)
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
        OutputHelper.AssertAndWriteLine( 
                                        "Catched exception of type: {0}, message: {1}", 
                                        e.GetType(), 
                                        e.Message);
      }
      else
      {
        OutputHelper.WriteLine( 
                                "Catched exception of type: {0}, message: {1}", 
                                e.GetType(), 
                                e.Message);
      }
      // This always throws, even after the assert path, so callers never continue past this call.
      throw new ApplicationException(message, e);
    }
  }
}
