/*
 * A generic Newtonsoft.Json helper that turns reference-type objects into JSON text and back.
 */
using System;
using Newtonsoft.Json;
using BrineRex.Interfaces;
using Xamarin.Forms;

namespace BrineRex.Helpers
{
  public class JsonHelpers<T> where T : class

  {
    /// <summary>
    /// Needs a public parameterless constructor on T; without one, Activator throws.
    /// </summary>
    public T GetInstance() { return (T) Activator.CreateInstance(typeof(T)); }

    //Serialize Json from CSharp Object
    public string JsonSerializer(T CSharpObject)
    {
      // The output is indented, leaves out null properties and writes dates as UTC.
      return JsonConvert.SerializeObject(CSharpObject, Formatting.Indented, new JsonSerializerSettings
      {
        NullValueHandling = NullValueHandling.Ignore,
        DateTimeZoneHandling = DateTimeZoneHandling.Utc
      });
    }

    //Deserialize Json to CSharp Object
    public T JsonDeserializer(string jsonString)
    {
      try
      {
        return JsonConvert.DeserializeObject<T>(jsonString);
      }
      catch
      {
        // Any parse error returns a fresh default instance instead of throwing, so a caller cannot
        // tell bad JSON from an empty object.
        return GetInstance();
      }
    }
  }
}
