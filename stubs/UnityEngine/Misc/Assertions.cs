// Stands in for UnityEngine.Assertions (the code imports the namespace): Assert checks that throw AssertionException
// when Assert.raiseExceptions is set (default: off), else log the failure through Debug.LogAssertion, as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        readonly string user;
        public AssertionException(string message, string userMessage) : base(message) { user = userMessage; }
        public override string Message => user == null ? base.Message : base.Message + "\n" + user;
    }

    public static class Assert
    {
        public static bool raiseExceptions = false;

        static void Fail(string message, string user)
        {
            if (raiseExceptions) throw new AssertionException(message, user);
            Debug.LogAssertion(user == null ? message : message + "\n" + user);
        }
        /// <summary>
        /// Unity marks its Assert methods [Conditional("UNITY_ASSERTIONS")], so builds without that
        /// symbol drop the calls and their arguments; this stub has no such attribute, so every
        /// check and its arguments always run.
        /// </summary>
        public static void IsTrue(bool condition, string message = null) { if (!condition) Fail("Value was False", message); }
        public static void IsFalse(bool condition, string message = null) { if (condition) Fail("Value was True", message); }
        public static void IsNull(object value, string message = null)
        { if (!(value == null || value is Object o && o == null)) Fail("Value was not Null\nExpected: Null", message); }
        public static void IsNotNull(object value, string message = null)
        { if (value == null || value is Object o && o == null) Fail("Value was Null\nExpected: not Null", message); }
        public static void AreEqual<T>(T expected, T actual, string message = null)
        { if (!EqualityComparer<T>.Default.Equals(actual, expected)) Fail("Values are not equal.\nExpected: " + expected + " == " + actual, message); }
        public static void AreNotEqual<T>(T expected, T actual, string message = null)
        { if (EqualityComparer<T>.Default.Equals(actual, expected)) Fail("Values are equal.\nExpected: " + expected + " != " + actual, message); }
        public static void AreApproximatelyEqual(float expected, float actual, float tolerance = 1e-5f, string message = null)
        { if (Math.Abs(actual - expected) > tolerance) Fail("Values are not close enough.\nExpected: " + expected + " == " + actual, message); }
    }
}
