/*
 * Fixed-value properties that give unit tests known results of each common type, including null,
 * nullable and floating-point values. None of them holds state.
 */
using System;
namespace Com.Sage.AllaRix.Reusable.Test
{
    /// <summary>
    ///  <description>Test class for UnitTests and Continous Integration build (<b>MUST be deleted before deploying the app</b>!). Implementation of simle testcalls.
    /// 	Version 0.4
    /// </description>
    /// </summary>
    public sealed class TestAlwaysGood
    {
        public bool ReturnTrue 
        { 
            get 
            { 
                return true; 
            } 
        }

        public bool ReturnFalse
        {
            get
            {
                return false;
            }
        }

        public int Return12
        {
            get
            {
                return 12;
            }
        }

        public int ReturnNegative12
        {
            get
            {
                return -12;
            }
        }

        public object ReturnNull
        {
            get
            {
                return null;
            }
        }

        public string ReturnString
        {
            get
            {
                return "This is a String";
            }
        }

        /// <summary>
        /// This is the non-null nullable case. Together with ReturnNullableIntNull below, tests can
        /// check both HasValue outcomes.
        /// </summary>
        public int? ReturnNullableInt
        {
            get
            {
                return 1;
            }
        }

        public int? ReturnNullableIntNull
        {
            get
            {
                return null;
            }
        }

        public double ReturnDouble
        {
            get
            {
                // The literal has more digits than a double keeps, so it is rounded to the nearest
                // double, about 3.123456789012346. Exact-equality tests must compare against that
                // rounded value.
                return 3.1234567890123456789;
            }
        }

        public float ReturnFloat
        {
            get
            {
                // A float keeps about seven significant digits, so this returns roughly 3.123457
                // rather than the written value.
                return 3.12345678901f;
            }
        }
    }
}
