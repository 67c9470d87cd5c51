// Stand-in for Xamarin.Essentials FeatureNotEnabledException: a feature the user switched off.
using System;

namespace Xamarin.Essentials
{
    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException(string message)
            : base(message)
        {
        }
    }
}
