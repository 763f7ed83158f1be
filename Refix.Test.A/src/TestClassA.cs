/*
 * Reports the version of the assembly that holds this code, formatted as A(version).
 */
using System;
using System.Reflection;

namespace Refix.Test.A {
    public class TestClassA {
        public string Test() {
            return String.Format("A({0})", Assembly.GetExecutingAssembly().GetName().Version);
        }
    }
}
