// Stand-in for 003's AndroidFirebaseTokenHandler (IFirebaseTokenHandler): the id of this installation, made
// once and kept in the data folder, as the phone's push service hands out one id per installed app.
using System;
using System.IO;
using Com.Sage.AllaRix.Reusable.SessionManagement.Sessionhandler;

namespace Headless
{
    public class FirebaseTokenHandler : IFirebaseTokenHandler
    {
        public string GetFirebaseToken()
        {
            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "installation-id");
            if (!File.Exists(file))
            {
                File.WriteAllText(file, Guid.NewGuid().ToString("N"));
            }
            return File.ReadAllText(file);
        }
    }
}
