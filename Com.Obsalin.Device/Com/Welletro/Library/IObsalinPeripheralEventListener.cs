using System;
using Android.Runtime;

namespace Com.Welletro.Library
{
    /// <summary>
    /// Java listener interface for hardware events, registered under com/welletro/library in the
    /// ObsalinBinding assembly, not the peripherals SDK assembly used above. The Java type path and
    /// invoker name must stay in step with the Java side.
    /// </summary>
    [Register("com/welletro/library/ObsalinPeripheralEventListener", "", "Com.Welletro.Library.IObsalinPeripheralEventListenerInvoker")]
    public interface IObsalinPeripheralEventListener : IJavaObject, IDisposable
    {
        /// <summary>
        /// Three Java overloads share the name onEvent and differ only by JNI signature, so each
        /// Register string must keep its exact descriptor and its own handler name to reach the
        /// right overload.
        /// </summary>
        [Register("onEvent", "(I)V", "GetOnEvent_IHandler:Com.Welletro.Library.IObsalinPeripheralEventListenerInvoker, ObsalinBinding")]
        void OnEvent(int p0);

        /// <summary>
        /// The "(II)V" overload carries two ints; the shown code does not give their meaning.
        /// </summary>
        [Register("onEvent", "(II)V", "GetOnEvent_IIHandler:Com.Welletro.Library.IObsalinPeripheralEventListenerInvoker, ObsalinBinding")]
        void OnEvent(int p0, int p1);

        /// <summary>
        /// The "(ILjava/lang/String;)V" overload maps the Java String argument to a .NET string.
        /// </summary>
        [Register("onEvent", "(ILjava/lang/String;)V", "GetOnEvent_ILjava_lang_String_Handler:Com.Welletro.Library.IObsalinPeripheralEventListenerInvoker, ObsalinBinding")]
        void OnEvent(int p0, string p1);
    }
}
