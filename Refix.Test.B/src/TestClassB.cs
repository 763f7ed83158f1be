/*
 * Formats this assembly's version together with TestClassA's Test output.
 */
using System.Reflection;
using Refix.Test.A;

namespace Refix.Test.B
{
  public class TestClassB
  {
    public string Test()
    {
      var objectA = new TestClassA();
      // The executing assembly is this one, not the caller's.
      return string.Format("B({0}),{1}", Assembly.GetExecutingAssembly().GetName().Version, objectA.Test());
    }
  }
}
