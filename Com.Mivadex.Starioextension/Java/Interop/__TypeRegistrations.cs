/*
 * Maps Java class names from the com/mivadex/starioextension package to managed type names, so the
 * runtime can find the managed type for a Java object of that package. RegisterPackages hands
 * TypeManager the package prefix and a lookup delegate. On the first lookup, that delegate builds
 * a table of name pairs. Later lookups reuse the table and resolve the matched managed name with
 * Type.GetType.
 */
namespace Java.Interop {

	internal class __TypeRegistrations {

		public static void RegisterPackages ()
		{
			// The prefix array and the converter array are paired by index, so the package at
			// index 0 is served by the converter at index 0.
			TypeManager.RegisterPackages (
				new string[] { "com/mivadex/starioextension" },
				new System.Converter<string, System.Type>[] { new System.Converter<string, System.Type> (lookup_com_mivadex_starioextension_package) });
		}

		/// <summary>
		/// Stays null until the first lookup fills it; it is then kept for later calls.
		/// </summary>
		static string[] package_com_mivadex_starioextension_mappings;

		static System.Type Lookup (string[] mappings, string javaType)
		{
			var managedType = TypeManager.LookupTypeMapping (mappings, javaType);
			// A null mapping means javaType is not in the table, so null is returned without
			// calling Type.GetType.
			if (managedType == null)
				return null;
			return global::System.Type.GetType (managedType);
		}

		static System.Type lookup_com_mivadex_starioextension_package (string klass)
		{
			// Each entry is "JavaName:ManagedName", and Java nested types use '$'. For example,
			// ICommandBuilder$LogoSize maps to Com.Mivadex.Starioextension.CommandBuilderLogoSize.
			if (package_com_mivadex_starioextension_mappings == null)
				package_com_mivadex_starioextension_mappings = new string[] {
				"com/mivadex/starioextension/ICommandBuilder$AlignmentPosition:Com.Mivadex.Starioextension.CommandBuilderAlignmentPosition",
				"com/mivadex/starioextension/ICommandBuilder$BarcodeSymbology:Com.Mivadex.Starioextension.CommandBuilderBarcodeSymbology",
				"com/mivadex/starioextension/ICommandBuilder$BarcodeWidth:Com.Mivadex.Starioextension.CommandBuilderBarcodeWidth",
				"com/mivadex/starioextension/ICommandBuilder$BitmapConverterRotation:Com.Mivadex.Starioextension.CommandBuilderBitmapConverterRotation",
				"com/mivadex/starioextension/ICommandBuilder$BlackMarkType:Com.Mivadex.Starioextension.CommandBuilderBlackMarkType",
				"com/mivadex/starioextension/ICommandBuilder$CodePageType:Com.Mivadex.Starioextension.CommandBuilderCodePageType",
				"com/mivadex/starioextension/ICommandBuilder$CutPaperAction:Com.Mivadex.Starioextension.CommandBuilderCutPaperAction",
				"com/mivadex/starioextension/ICommandBuilder$FontStyleType:Com.Mivadex.Starioextension.CommandBuilderFontStyleType",
				"com/mivadex/starioextension/ICommandBuilder$InitializationType:Com.Mivadex.Starioextension.CommandBuilderInitializationType",
				"com/mivadex/starioextension/ICommandBuilder$InternationalType:Com.Mivadex.Starioextension.CommandBuilderInternationalType",
				"com/mivadex/starioextension/ICommandBuilder$LogoSize:Com.Mivadex.Starioextension.CommandBuilderLogoSize",
				"com/mivadex/starioextension/ICommandBuilder$Pdf417Level:Com.Mivadex.Starioextension.CommandBuilderPdf417Level",
				"com/mivadex/starioextension/ICommandBuilder$PeripheralChannel:Com.Mivadex.Starioextension.CommandBuilderPeripheralChannel",
				"com/mivadex/starioextension/ICommandBuilder$QrCodeLevel:Com.Mivadex.Starioextension.CommandBuilderQrCodeLevel",
				"com/mivadex/starioextension/ICommandBuilder$QrCodeModel:Com.Mivadex.Starioextension.CommandBuilderQrCodeModel",
				"com/mivadex/starioextension/ICommandBuilder$SoundChannel:Com.Mivadex.Starioextension.CommandBuilderSoundChannel",
			};
			// klass is the slash-separated Java name, matched against the left side of each entry.
			return Lookup (package_com_mivadex_starioextension_mappings, klass);
		}

		public __TypeRegistrations ()
		{
		}
	}
}
