// Stand-in for Xamarin.Essentials FeatureNotSupportedException: a feature the device lacks.
using System;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message)
            : base(message)
        {
        }
    }
}
