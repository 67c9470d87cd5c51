/*
 * Supplies a Firebase token as a string through one getter method.
 */
using System;

namespace Com.Sage.AllaRix.Reusable.SessionManagement.Sessionhandler
{
    public interface IFirebaseTokenHandler
    {
        String GetFirebaseToken();
    }
}
