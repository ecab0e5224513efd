/*
 * Demo automation tests whose coroutine methods carry setup, teardown and automation attributes.
 * The setup and teardown hooks only yield one frame. Each test makes one assertion whose outcome
 * is fixed by constant input, so the same result comes back on every run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TrilleonAutomation
{
    public class ExampleDemoTests : MonoBehaviour
    {
        private string someImportantVariable;

        [SetUpClass]
        public IEnumerator SetUpClass()
        {
            yield return null;
        }

        [SetUp]
        public IEnumerator SetUp()
        {
            yield return null;
        }

        [Automation("DEMO")]
        public IEnumerator Demo_AutoFail()
        {
            // Passing false makes this assertion fail on every run.
            Q.assert.IsTrue(false, "Auto fail test.");
            yield return null;
        }


        /// <summary>
        /// Names Demo_AutoFail, which always fails, as its dependency; this test's own assertion
        /// also passes false.
        /// </summary>
        [DependencyWeb(new string[] { "Demo_AutoFail" })]
        [Automation("DEMO")]
        public IEnumerator Demo_AutoSkip()
        {
            Q.assert.IsTrue(false, "Auto Skip test.");
            yield return null;
        }

        [Automation("DEMO")]
        public IEnumerator Demo_AutoPass()
        {
            // RandomHelperClass always returns String.Empty, so IsNullOrEmpty is true and this
            // assertion holds.
            Q.assert.IsTrue(String.IsNullOrEmpty(RandomHelperClass()), "Pass this assertion!");
            yield return null;
        }


        [Ignore("Demo Ignore Test")]
        [Automation("DEMO")]
        public IEnumerator Demo_AutoIgnore()
        {
            Q.assert.IsTrue(true, "Assertion failed!");
            yield return null;
        }

        [TearDown]
        public IEnumerator TearDown()
        {
            yield return null;
        }

        [TearDownClass]
        public IEnumerator TearDownClass()
        {
            yield return null;
        }

        private string RandomHelperClass()
        {
            // Writes the shared field before returning it, so the field holds String.Empty after
            // any call.
            someImportantVariable = String.Empty;

            return someImportantVariable;
        }
    }
}
