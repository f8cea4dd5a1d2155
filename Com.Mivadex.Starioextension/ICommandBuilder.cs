using System;
using Android.Runtime;

namespace Com.Mivadex.Starioextension
{
	/// <summary>
	/// Builds one print job from StarIoExt.CreateCommandBuilder: BeginDocument, the appends, then
	/// EndDocument; GetCommands returns the bytes to write to the port.
	/// </summary>
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.mivadex.starioextension']/interface[@name='ICommandBuilder']"
	[Register ("com/mivadex/starioextension/ICommandBuilder", "", "Com.Mivadex.Starioextension.ICommandBuilderInvoker")]
	public interface ICommandBuilder : IJavaObject, IDisposable {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/interface[@name='ICommandBuilder']/method[@name='appendCutPaper' and count(parameter)=1 and parameter[1][@type='com.mivadex.starioextension.ICommandBuilder.CutPaperAction']]"
		[Register ("appendCutPaper", "(Lcom/mivadex/starioextension/ICommandBuilder$CutPaperAction;)V", "GetAppendCutPaper_Lcom_mivadex_starioextension_ICommandBuilder_CutPaperAction_Handler:Com.Mivadex.Starioextension.ICommandBuilderInvoker, ComMivadexStarioextension")]
		void AppendCutPaper (global::Com.Mivadex.Starioextension.CommandBuilderCutPaperAction p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/interface[@name='ICommandBuilder']/method[@name='appendLineFeed' and count(parameter)=0]"
		[Register ("appendLineFeed", "()V", "GetAppendLineFeedHandler:Com.Mivadex.Starioextension.ICommandBuilderInvoker, ComMivadexStarioextension")]
		void AppendLineFeed ();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/interface[@name='ICommandBuilder']/method[@name='appendPeripheral' and count(parameter)=1 and parameter[1][@type='com.mivadex.starioextension.ICommandBuilder.PeripheralChannel']]"
		[Register ("appendPeripheral", "(Lcom/mivadex/starioextension/ICommandBuilder$PeripheralChannel;)V", "GetAppendPeripheral_Lcom_mivadex_starioextension_ICommandBuilder_PeripheralChannel_Handler:Com.Mivadex.Starioextension.ICommandBuilderInvoker, ComMivadexStarioextension")]
		void AppendPeripheral (global::Com.Mivadex.Starioextension.CommandBuilderPeripheralChannel p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/interface[@name='ICommandBuilder']/method[@name='appendRaw' and count(parameter)=1 and parameter[1][@type='byte[]']]"
		[Register ("appendRaw", "([B)V", "GetAppendRaw_arrayBHandler:Com.Mivadex.Starioextension.ICommandBuilderInvoker, ComMivadexStarioextension")]
		void AppendRaw (byte[] p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/interface[@name='ICommandBuilder']/method[@name='beginDocument' and count(parameter)=0]"
		[Register ("beginDocument", "()V", "GetBeginDocumentHandler:Com.Mivadex.Starioextension.ICommandBuilderInvoker, ComMivadexStarioextension")]
		void BeginDocument ();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/interface[@name='ICommandBuilder']/method[@name='endDocument' and count(parameter)=0]"
		[Register ("endDocument", "()V", "GetEndDocumentHandler:Com.Mivadex.Starioextension.ICommandBuilderInvoker, ComMivadexStarioextension")]
		void EndDocument ();

		/// <summary>
		/// A method here, not a Commands property: callers write GetCommands().
		/// </summary>
		// Metadata.xml XPath method reference: path="/api/package[@name='com.mivadex.starioextension']/interface[@name='ICommandBuilder']/method[@name='getCommands' and count(parameter)=0]"
		[Register ("getCommands", "()[B", "GetGetCommandsHandler:Com.Mivadex.Starioextension.ICommandBuilderInvoker, ComMivadexStarioextension")]
		byte[] GetCommands ();
	}
}
