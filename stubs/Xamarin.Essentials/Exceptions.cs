// Stand-in for Xamarin.Essentials' exceptions that BrineRex catches (Helpers/EssentialHelpers.cs).
using System;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
    }

    public class PermissionException : UnauthorizedAccessException
    {
    }
}
