/*
 * Reports this assembly's version followed by what TestClassB.Test returns, in one string.
 */
using System;
using System.Reflection;
using Refix.Test.B;

namespace Refix.Test.C
{
    public class TestClassC
    {
        #region Public Methods



        public string Test()
        {
               
                // GetExecutingAssembly gives this library's version, not the calling program's.
                return string.Format (
                       "C({0}),{1}",
                       Assembly.GetExecutingAssembly().GetName().Version,
                       new TestClassB().Test()
            );
        }
        #endregion
    }
}
