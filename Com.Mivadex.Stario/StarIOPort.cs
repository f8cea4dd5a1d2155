/*
 * Completes the partial port class with two abstract map-valued properties, whose Register
 * attributes name the Java getters and the handlers that route Java calls to overrides.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Com.Mivadex.Stario
{
	public partial class StarIOPort
	{
		public abstract IDictionary<string, Java.Lang.Boolean> DipSwitchInformation {
			[Register ("getDipSwitchInformation", "()Ljava/util/Map;", "GetGetDipSwitchInformationHandler")]
			get;
		}
		public abstract IDictionary<string, string> FirmwareInformation {
			[Register ("getFirmwareInformation", "()Ljava/util/Map;", "GetGetFirmwareInformationHandler")]
			get;
		}
	}
}
