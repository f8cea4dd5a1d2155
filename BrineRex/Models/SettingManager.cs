/*
 * Persists one object of type T as indented JSON in a file named after the type with a .conf
 * suffix, using a file service resolved through Xamarin.Forms DependencyService. Save replaces the
 * file by deleting any existing copy before writing. Load reads the file back and returns default
 * (null, since T is a class) when the file is missing, blank or fails to parse. Delete removes the
 * file. Each async file call is blocked on with Wait or Result, so every method finishes its file
 * work before returning.
 */
using BrineRex.Interfaces;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace BrineRex.Models
{
    public class SettingManager<T> where T : class
    {
        IFileOperation FileService;
        IDeviceInfo deviceInfo;
        public SettingManager()
        {
            FileService = DependencyService.Get<IFileOperation>();
            deviceInfo = DependencyService.Get<IDeviceInfo>();
        }

        public void Save(T data)
        {
            if(data!=null)
            {
                // Null properties are left out, so on Load they keep whatever T's constructor or
                // initializers assign.
                string serializedObject = JsonConvert.SerializeObject(data, Formatting.Indented,
                        new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore
                        });

                // For example, SettingManager<AppSettings> writes to AppSettings.conf.
                string fileName = typeof(T).Name.ToString() + ".conf";
                //Device Exsist dleete first
                if (FileService.FileExists(fileName))
                {
                    // The wait ensures the delete completes before the new text is saved.
                    FileService.DeleteAsync(fileName).Wait();
                }
                FileService.SaveTextAsync(fileName, serializedObject).Wait();
            }
        }


        public T Load()
        {
            var result = string.Empty;
         
            string fileName = typeof(T).Name.ToString() + ".conf";


            if (FileService.FileExists(fileName))
            {
                result = FileService.LoadTextAsync(fileName).Result;
            }
            try
            {
                // A blank or whitespace-only file is treated the same as a missing one.
                if (!string.IsNullOrWhiteSpace(result))
                    return JsonConvert.DeserializeObject<T>(result);
                else
                    return default(T);

            }
            catch
            {
                // Any deserialization failure is swallowed and reported as null, the same as a
                // missing file.
                return default(T);
            }

        }


        /// <summary>
        /// The file removed depends only on T, and data must be non-null for anything to happen.
        /// </summary>
        public void Delete(T data)
        {
            if (data != null)
            {
                string serializedObject = JsonConvert.SerializeObject(data, Formatting.Indented,
                        new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore
                        });

                string fileName = typeof(T).Name.ToString() + ".conf";
                //Device Exsist dleete first
                if (FileService.FileExists(fileName))
                {
                    FileService.DeleteAsync(fileName).Wait();
                }

            }

        }


    }
}
