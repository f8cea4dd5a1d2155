/*
 * Saves and reloads one login in a single text file, "credentials.conf", through the platform file
 * service fetched in the constructor. SaveAsync encrypts the password with the user name as the
 * second argument to StringHelpers.Encrypt and writes "user:cipher". RetrieveAsync reads that line
 * back, splits it, decrypts with the same user name and fills UserName and RawPassword. Both do
 * their work on a thread-pool task and block on the inner async calls with Result or Wait.
 */
using BrineRex.Helpers;
using BrineRex.Interfaces;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrineRex.DtoModels
{
    public class Credentials
    {
        private IFileOperation file;

        public Credentials()
        {
            file = DependencyService.Get<IFileOperation>();
        }

        /// <summary>
        /// Set only by SaveAsync; RetrieveAsync fills the public UserName and RawPassword instead.
        /// </summary>
        private string _userName { get; set; }
        private string _encryptedPassword { get; set; }

        public string UserName { get; set; }
        public string RawPassword { get; set; }
        public string Message { get; set; }

        public Task SaveAsync(string userName, string rawPassword)
        {
            return Task.Run(() =>
            {
                _userName = userName;
                _encryptedPassword = EncryptStringAsync(rawPassword, userName).Result;
                // Deleting before writing leaves the file holding only the newest pair.
                if (file.FileExists("credentials.conf"))
                {
                    file.DeleteAsync("credentials.conf").Wait();
                }
                file.SaveTextAsync("credentials.conf", _userName + ":" + _encryptedPassword).Wait();
            });
        }

        public Task RetrieveAsync()
        {
            return Task.Run(() =>
            {
                if (file.FileExists("credentials.conf"))
                {
                    // Split breaks at every colon, so field 0 is the text before the first colon
                    // and field 1 is the text up to the next one.
                    var des = file.LoadTextAsync("credentials.conf").Result.Split(':').ToArray();
                    try
                    {
                        this.UserName = des[0];
                        // A file with no colon makes des[1] throw. That, or any decrypt failure
                        // (which Result wraps in an AggregateException), lands in the catch below.
                        this.RawPassword = DecryptStringAsync(des[1], des[0]).Result;
                    }
                    catch (Exception ex)
                    {
                        this.UserName = null;
                        this.RawPassword = null;
                        // Message is written only here and when no file exists.
                        this.Message = ex.Message;
                    }
                }
                else
                {
                    this.Message = "No saved credentials";
                }
            });
        }

        private Task<String> EncryptStringAsync(string rawPassword, string userName)
        {
            return Task.Run<string>(() =>
            {
                return StringHelpers.Encrypt(rawPassword, userName);
            });
        }

        private Task<String> DecryptStringAsync(string encryptedPassword, string userName)
        {
            return Task.Run<string>(() =>
            {
                return StringHelpers.Decrypt(encryptedPassword, userName);
            });
        }
    }
}
