/*
 * Reads and writes serialized objects in the "swTboxGeneral" storage embedded in a CAD part file,
 * and can make that file writable for a while. Every public read or write goes through
 * iOpenStream. It first asks a running application (SldWorks.Application) for the storage of the
 * open document. If that fails, it falls back to Document Manager or, for root streams, to OLE
 * structured storage. The storage found is cached in iStgSwTboxGeneral and shared by later calls.
 * Objects travel as BinaryFormatter bytes between a MemoryStream and a COM IStream, and reads only
 * admit types that StoredTypesBinder allows. Writes set iDirty so that Dispose saves both document
 * handles before it releases every COM object.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Data;
using System.IO;
using System.IO.Packaging;
using System.Windows.Media.Imaging;
using system = System;
using System.Diagnostics;
using SolidWorks.Interop.swdocumentmgr;
using swdocumentmgr = SolidWorks.Interop.swdocumentmgr;

namespace sldtoolboxdata
{
	public class ToolboxStorage : IDisposable
	{
		/// <summary>
		/// Only records the path; nothing is opened until a read, write or preview call needs a
		/// stream.
		/// </summary>
		public ToolboxStorage(string sFilename)
		{
			iFilename = sFilename;
		}

		/// <summary>
		/// Passing null clears the Document Manager instance but leaves the flag as it was, so a
		/// later lazily created instance is released in Dispose only if no caller-supplied instance
		/// was set before.
		/// </summary>
		public void setDocManager(swdocumentmgr.ISwDMApplication DocManagerApp)
		{
			pDocManagerApp = DocManagerApp;
			if (DocManagerApp != null)
			{
				doNotRelaseDocManager = true;
			}
		}

		/// <summary>
		/// Shares the Document Manager instance of another ToolboxFile and marks it as borrowed, so
		/// Dispose will not release it; a null instance leaves this object unchanged.
		/// </summary>
		public void setDocManagerFromFile(ToolboxFile tf)
		{
		if (tf.getDocManager() != null)
			{
				pDocManagerApp = tf.getDocManager();
				doNotRelaseDocManager = true;
			}
		}

		/// <summary>
		/// Reads the dataset and then the optional custom property stream from the same open
		/// storage, and only then closes the Document Manager document. A missing dataset stream
		/// gives eFailedToLoadRulesData, while a missing property stream leaves cpOut as it was.
		/// </summary>
		public ErrorEnums ReadBothDataset(ref System.Data.DataSet dsOut, ref CustomPropertyDefinitions cpOut)
		{
			try
				{
				IStream theStream = iOpenStream("swTboxDataset",StorageOpenFlags.OpenReadOnly | StorageOpenFlags.ErrorIfNotFound,false,false);
				if(theStream == null)
					{
					return ErrorEnums.eFailedToLoadRulesData;
					}
				// swTboxDataset is an object
				dsOut = iReadObject(ref theStream) as DataSet;
				ComObjectUtil.ReleaseComObject(theStream);

				// Also deal with Property Definitions!!
				IStream propStr = iOpenStream("swTboxCustomProperties",StorageOpenFlags.OpenReadOnly,false,false);
				if(propStr != null)
					{
					cpOut = iReadObject(ref propStr) as CustomPropertyDefinitions;
					ComObjectUtil.ReleaseComObject(propStr);
					}
				// Release doc manager ptr if we have one
				if (iOpenDmDoc != null)
					{
					// Nulling the cached storage here is required: iOpenZipFileStorage returns
					// early while iStgSwTboxGeneral is set, so this forces the next call to reopen
					// the document.
					iOpenDmDoc.Release3rdPartyStorageStore("swTboxGeneral");
					iOpenDmDoc.CloseDoc();
					ComObjectUtil.ReleaseComObject(iOpenDmDoc);
					iOpenDmDoc = null;
					iStgSwTboxGeneral = null;
					}
				}
			catch(DataSetLoadException dlsex)
				{
				iErrorMsg = dlsex.Message;
				return dlsex.Exception;
				}
			return ErrorEnums.eOk;
		}

		/// <summary>
		/// Same path as ReadBothDataset without the property stream; errors raised while opening or
		/// deserializing come back as the ErrorEnums code carried by the DataSetLoadException.
		/// </summary>
		public ErrorEnums ReadDataset(ref System.Data.DataSet dsOut)
		{
			try
			{
				IStream theStream = iOpenStream("swTboxDataset", StorageOpenFlags.OpenReadOnly | StorageOpenFlags.ErrorIfNotFound, false, false);
				if (theStream == null)
				{
					return ErrorEnums.eFailedToLoadRulesData;
				}
				// swTboxDataset is an object
				dsOut = iReadObject(ref theStream) as DataSet;
				ComObjectUtil.ReleaseComObject(theStream);
				// Release doc manager ptr if we have one
				if (iOpenDmDoc != null)
				{
					iOpenDmDoc.Release3rdPartyStorageStore("swTboxGeneral");
					iOpenDmDoc.CloseDoc();
					ComObjectUtil.ReleaseComObject(iOpenDmDoc);
					iOpenDmDoc = null;
					iStgSwTboxGeneral = null;
				}
			}
			catch (DataSetLoadException dlsex)
			{
				iErrorMsg = dlsex.Message;
				return dlsex.Exception;
			}
			return ErrorEnums.eOk;
		}

		/// <summary>
		/// A null dataset returns eOk and changes nothing. Otherwise the stream is opened writable,
		/// created if missing, and iDirty makes Dispose save the file.
		/// </summary>
		public ErrorEnums WriteDataset(ref System.Data.DataSet dsIn)
		{
			ErrorEnums theReturnCode = ErrorEnums.eOk;
			try
			{
				if (dsIn != null)
				{
					IStream theWriteStream = iOpenStream("swTboxDataset", StorageOpenFlags.CreateIfNotFound | StorageOpenFlags.ErrorIfNotFound, false, true);
					iWriteObject(theWriteStream, dsIn);
					ComObjectUtil.ReleaseComObject(theWriteStream);
					// Release doc manager ptr if we have one
					if (iOpenDmDoc != null)
					{
						// Unlike the read methods, the Document Manager document stays open here
						// so that iSaveZipFile in Dispose can save it.
						iOpenDmDoc.Release3rdPartyStorageStore("swTboxGeneral");
					}
					iDirty = true;
				}
			}
			catch (DataSetLoadException dlsex)
			{
				iErrorMsg = dlsex.Message;
				theReturnCode = dlsex.Exception; ;
			}
			return theReturnCode;
		}

		/// <summary>
		/// A missing stream is not treated as an error: it returns eOk with cpOut unchanged,
		/// because ErrorIfNotFound is not passed.
		/// </summary>
		public ErrorEnums ReadCustomProperties(ref CustomPropertyDefinitions cpOut)
		{
			try
			{
				IStream theStream = iOpenStream("swTboxCustomProperties", StorageOpenFlags.OpenReadOnly, false, false);
				if (theStream != null)
				{
					cpOut = iReadObject(ref theStream) as CustomPropertyDefinitions;
					ComObjectUtil.ReleaseComObject(theStream);
				}
			}
			catch (DataSetLoadException dlsex)
			{
				iErrorMsg = dlsex.Message;
				return dlsex.Exception;
			}
			return ErrorEnums.eOk;
		}

		/// <summary>
		/// Opens or creates the property stream writable. If the storage yields no stream, writing
		/// to null fails inside iWriteObject and comes back as eExceptionCaught.
		/// </summary>
		public ErrorEnums WriteCustomProperties(ref CustomPropertyDefinitions cpIn)
		{
			ErrorEnums theReturnCode = ErrorEnums.eOk;
			try
			{
				IStream theWriteStream = iOpenStream("swTboxCustomProperties", StorageOpenFlags.CreateIfNotFound | StorageOpenFlags.ErrorIfNotFound, false, true);
				iWriteObject(theWriteStream, cpIn);
				ComObjectUtil.ReleaseComObject(theWriteStream);
				iDirty = true;
			}
			catch (DataSetLoadException dlsex)
			{
				theReturnCode = dlsex.Exception;
			}
			return theReturnCode;
		}

		/// <summary>
		/// Returns the document version reported by Document Manager, or 0 when the document cannot
		/// be opened or any call throws. The document is opened read-only and closed again.
		/// </summary>
		private int getFileVersion() {
			int ret = 0;
			try {
				System.Diagnostics.Stopwatch swStoragePtr = new System.Diagnostics.Stopwatch();
				swStoragePtr.Start();
				if (pDocManagerApp == null) {
				pDocManagerApp = new SwDMClassFactoryClass().GetApplication(SwVersion.SwDocumentManagerLicenseKey());
				}
				if (pDocManagerApp != null)
				{
					SwDmDocumentOpenError nRetVal;
					ISwDMDocument docf = pDocManagerApp.GetDocument(iFilename, SwDmDocumentType.swDmDocumentPart, true, out nRetVal);

					if (docf == null) {
				// No Doc = not there to save!
				return ret;
				}

				ISwDMDocument2 pDMDoc = (ISwDMDocument2)docf;
				ret = pDMDoc.GetVersion();
					if (pDMDoc != null)
					{
						pDMDoc.CloseDoc();
						ComObjectUtil.ReleaseComObject(pDMDoc);
					}
						swStoragePtr.Stop();
				}
			} catch (System.Exception) {
				return 0;
				}
			return ret;
		}

		/// <summary>
		/// First asks Document Manager for the embedded PNG preview. If that yields no bytes or
		/// throws, it looks for preview streams in the root storage. A null document from Document
		/// Manager returns an error at once and skips the stream fallback. Otherwise the result is
		/// eOk even when no image was found, and previewImg is then left unchanged.
		/// </summary>
		public ErrorEnums ReadPreview(ref BitmapImage previewImg)
		{
			ErrorEnums theReturnCode = ErrorEnums.eOk;
	bool tryIStream = true;
	if (tryIStream) {
			try {
				if (pDocManagerApp == null) {
				pDocManagerApp = new SwDMClassFactoryClass().GetApplication(SwVersion.SwDocumentManagerLicenseKey());
				}

				if (pDocManagerApp != null)
				{
					SwDmDocumentOpenError nRetVal;
					ISwDMDocument docf = pDocManagerApp.GetDocument(iFilename, SwDmDocumentType.swDmDocumentPart, true, out nRetVal);

					if (docf == null) {
				return ErrorEnums.eErrorFailedToOpenDocumentWithDocumentManager;
				}

					ISwDMDocument17 hDoc = (ISwDMDocument17)docf;
				SwDmPreviewError pPrevError;
				ISwDMDocument11 pt = (ISwDMDocument11)docf;
				SwDMConfigurationMgr cm = hDoc.ConfigurationManager;
				string[] nameStr = { };
				nameStr = (string[])cm.GetConfigurationNames();
				for (int j = 0; j < nameStr.Length; j++) {
				}

				var altoutObj = pt.GetPreviewPNGBitmapBytes(out pPrevError);

				if (altoutObj != null) {
						previewImg = new BitmapImage();
						previewImg.BeginInit();
						// The MemoryStream wraps the returned byte array directly. BitmapImage
						// reads it between BeginInit and EndInit.
						MemoryStream mStream = new MemoryStream((byte[])(altoutObj));
						previewImg.StreamSource = mStream; //assign the stream to the return
						previewImg.EndInit();

						tryIStream = false;
				}


					if (hDoc != null)
					{
						hDoc.CloseDoc();
						ComObjectUtil.ReleaseComObject(hDoc);
					}
				}
			} catch (System.Exception) {
				tryIStream = true;
				}
		} else {
		tryIStream = true;
		}

			if (tryIStream)
			{
				// bOpenInRoot is true, so when the file-storage path is used the stream is looked
				// up in the root storage rather than in swTboxGeneral.
				IStream theStream = iOpenStream("PreviewPNG", StorageOpenFlags.OpenReadOnly, true, false);
				if (theStream == null)
				{
					// Tries the per-configuration names Config-1-PreviewPNG through
					// Config-8-PreviewPNG in order and stops at the first one that opens.
					for (int i = 1; i < 9; i++)
						{
						string str = "Config-" + i.ToString() + "-" + "PreviewPNG";
						theStream = iOpenStream(str, StorageOpenFlags.OpenReadOnly, true, false);
						if (theStream != null)
						{
							break;
						}
					}
				}

				if (theStream != null)
				{
					previewImg = new BitmapImage(); //instantate
					previewImg.BeginInit(); //call to begin
					previewImg.StreamSource = iReadMemoryStream(ref theStream); //assign the stream to the return
					previewImg.EndInit(); //call end
					ComObjectUtil.ReleaseComObject(theStream);
				}

			}

			return theReturnCode;
		}

		/// <summary>
		/// Copies the whole IStream in 1000-byte chunks until a Read reports zero bytes, then
		/// rewinds. For example, 2500 bytes take reads of 1000, 1000, 500 and 0. Unsafe code is
		/// needed to pass the address of nRead as the bytes-read pointer.
		/// </summary>
		private unsafe MemoryStream iReadMemoryStream(ref IStream theStream)
		{
			MemoryStream ms = new MemoryStream();
			try
			{
				byte[] theBytesArray = new byte[1000];
				int nRead = 0;
				do
				{
					theStream.Read(theBytesArray, theBytesArray.Length, new IntPtr(&nRead));
					ms.Write(theBytesArray, 0, nRead);
				}
				while (nRead > 0);
				ms.Position = 0;
			}
			catch (Exception exc)
			{
				iErrorMsg = exc.Message;
				throw new DataSetLoadException(ErrorEnums.eExceptionCaught);
			}
			return ms;
		}

		/// <summary>
		/// Every failure, including one already wrapped by iReadMemoryStream, is rethrown as
		/// DataSetLoadException with eExceptionCaught, and the text is kept in iErrorMsg.
		/// </summary>
		private object iReadObject(ref IStream theStream)
		{
			try
			{
				// attempt to read from the stream
				MemoryStream ms = iReadMemoryStream(ref theStream);
				System.Runtime.Serialization.Formatters.Binary.BinaryFormatter b = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				// Deserialization resolves each type name through StoredTypesBinder, which throws
				// for any type it does not admit.
				b.Binder = new StoredTypesBinder();
			 	return b.Deserialize(ms);
			}
			catch (Exception exc)
			{
				iErrorMsg = exc.Message;
				throw new DataSetLoadException(ErrorEnums.eExceptionCaught);
			}
		}

		// The stored streams hold a DataSet or the custom property definitions: only their types
		// (this assembly's, and the framework's listed below) are read back.
		private sealed class StoredTypesBinder : System.Runtime.Serialization.SerializationBinder
		{
			/// <summary>
			/// Open generic definitions are listed, so a constructed type such as List&lt;Guid&gt;
			/// is admitted only after its arguments are checked separately.
			/// </summary>
			private static readonly Type[] iFrameworkTypes = { typeof(DataSet), typeof(SerializationFormat), typeof(SchemaSerializationMode),
				typeof(System.Collections.ObjectModel.ObservableCollection<>), typeof(System.Collections.Generic.List<>), typeof(Guid), typeof(Version) };

			/// <summary>
			/// Type.GetType is called with throwOnError set, so a name that cannot be resolved
			/// throws instead of returning null.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				Type theType = Type.GetType(typeName + ", " + assemblyName, true);
				if (!iIsStoredType(theType))
				{
					throw new System.Runtime.Serialization.SerializationException(typeName);
				}
				return theType;
			}

			/// <summary>
			/// Arrays are judged by their element type, generics by every argument and then their
			/// definition, and nested types by their outermost declaring type. For example, int[]
			/// passes as a primitive, List&lt;Guid&gt; passes, and Dictionary&lt;string,int&gt;
			/// fails because Dictionary&lt;,&gt; is neither listed nor from this assembly.
			/// </summary>
			private static bool iIsStoredType(Type theType)
			{
				if (theType.IsArray)
				{
					return iIsStoredType(theType.GetElementType());
				}
				if (theType.IsGenericType)
				{
					foreach (Type theArg in theType.GetGenericArguments())
					{
						if (!iIsStoredType(theArg))
						{
							return false;
						}
					}
					theType = theType.GetGenericTypeDefinition();
				}
				while (theType.IsNested)
				{
					theType = theType.DeclaringType;
				}
				return theType.IsPrimitive || theType == typeof(string) || theType.Assembly == typeof(ToolboxStorage).Assembly || Array.IndexOf(iFrameworkTypes, theType) >= 0;
			}
		}

		/// <summary>
		/// Serializes into memory first so the byte count is known. Commit runs only when the
		/// IStream reports that every byte was written.
		/// </summary>
		private unsafe void iWriteObject(IStream theStream, object obIn)
		{
			using (MemoryStream ms = new MemoryStream())
			  {
				try
				{
					// Write the object to a memory steam
					System.Runtime.Serialization.Formatters.Binary.BinaryFormatter b = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
					b.Serialize(ms, obIn);
					ms.Position = 0;
					// GetBuffer can return more bytes than were written, so ms.Length, not the
					// array length, sets how much is sent.
					byte[] theBytesArray = ms.GetBuffer();
					uint nWritten = 0;
					theStream.Write(theBytesArray, (int)ms.Length, new IntPtr(&nWritten));
					if (nWritten == ms.Length)
					{
						theStream.Commit(0);
					}
					else
					{
						// The catch below rewraps this exception too, so the caller sees
						// eExceptionCaught rather than eFailedToSaveStorage.
						throw new DataSetLoadException(ErrorEnums.eFailedToSaveStorage);
					}
				}
				catch (Exception exc)
				{
					iErrorMsg = exc.Message;
					throw new DataSetLoadException(ErrorEnums.eExceptionCaught);
				}
			}
		}

		/// <summary>
		/// Fails fast with eFailedToFindFile for a missing path, then opens the storage through
		/// Document Manager.
		/// </summary>
		private ErrorEnums iOpenZipStorage(StorageOpenFlags stgOpenFlags, bool writeFlag)
		{
			if (!File.Exists(iFilename))
				{
				return ErrorEnums.eFailedToFindFile;
				}

			ErrorEnums theRetCode = ErrorEnums.eOk;
			try
			{
				theRetCode = iOpenZipFileStorage(stgOpenFlags, writeFlag);
				if (theRetCode != ErrorEnums.eOk)
				{
					return theRetCode;
				}
			}
			catch (COMException comEx)
			{
				iErrorMsg = comEx.Message;
				theRetCode = ErrorEnums.eExceptionCaught;
			}
			return theRetCode;
		}

		/// <summary>
		/// Tries direct OLE structured storage first and asks the running application only when
		/// that fails; COM exceptions become eExceptionCaught.
		/// </summary>
		private ErrorEnums iOpenStorage(StorageOpenFlags stgOpenFlags)
		{
			if (!File.Exists(iFilename))
				{
				return ErrorEnums.eFailedToFindFile;
				}
			ErrorEnums theRetCode = ErrorEnums.eOk;
			try
			{
				theRetCode = iOpenFileStorage(stgOpenFlags);
				if (theRetCode != ErrorEnums.eOk)
				{
					//try opening storage in SolidWorks
					theRetCode = iOpenStorageInSW(stgOpenFlags);
					if (theRetCode != ErrorEnums.eOk)
					{
						return theRetCode;
					}
				}
			}
			catch (COMException comEx)
			{
				iErrorMsg = comEx.Message;
				theRetCode = ErrorEnums.eExceptionCaught;
			}
			return theRetCode;
		}

		/// <summary>
		/// Picks a storage in order: the running application (unless iInitToolboxLibrary is set),
		/// then Document Manager when bOpenInRoot is false, or else direct file storage with the
		/// root or swTboxGeneral storage. An existing stream is opened for exclusive read or
		/// read-write; with CreateIfNotFound it is created on failure. Without CreateIfNotFound a
		/// missing stream returns null. ErrorIfNotFound only turns a storage-open failure into an
		/// exception.
		/// </summary>
		private IStream iOpenStream(string sStreamName, StorageOpenFlags stgOpenFlags, bool bOpenInRoot, bool writeFlag)
		{
			ErrorEnums theRetCode = ErrorEnums.eOk;
			IStream iStream = null;
			int theVer = 0;

		TbReg verCheck = new TbReg("Solidworks Toolbox Browser");

			if (theVer == 0) {
			if (!iInitToolboxLibrary)
				{
				theRetCode = iOpenStorageInSW(stgOpenFlags);
				}
				else
				{
				// Any code other than eOk works here; it only steers control past the
				// running-application branch.
				theRetCode = ErrorEnums.eNoValuesForRule;	//just a place filler for error//
				}
			if (theRetCode == ErrorEnums.eOk)
			{
				IStorage iCurStorage = iStgSwTboxGeneral;
				// When the running application supplies the storage, the stream is always looked
				// up in swTboxGeneral, whatever bOpenInRoot says.
				STGM stMode = (STGM)(((stgOpenFlags & StorageOpenFlags.OpenReadOnly) == StorageOpenFlags.OpenReadOnly) ? (uint)(STGM.STGM_READ | STGM.STGM_SHARE_EXCLUSIVE) : (uint)(STGM.STGM_READWRITE | STGM.STGM_SHARE_EXCLUSIVE));
				if (HRESULT_UTILITY.FAILED(iCurStorage.OpenStream(sStreamName, IntPtr.Zero, stMode, 0, out iStream)) || iStream == null)
				{
					if ((stgOpenFlags & StorageOpenFlags.CreateIfNotFound) == StorageOpenFlags.CreateIfNotFound)
					{
						// open failed create if specified
						if (HRESULT_UTILITY.FAILED(iCurStorage.CreateStream(sStreamName, stMode, 0, 0, out iStream)) || iStream == null)
						{
							throw new DataSetLoadException(ErrorEnums.eFailedToCreateStream);
						}
					}
				}
			}
			else if (bOpenInRoot == false)
			{
				theRetCode = iOpenZipStorage(stgOpenFlags, writeFlag);

				if (theRetCode != ErrorEnums.eOk)
				{
					if ((stgOpenFlags & StorageOpenFlags.ErrorIfNotFound) == StorageOpenFlags.ErrorIfNotFound)
					{
						throw new DataSetLoadException(theRetCode);
					}
					return null;
				}
				IStorage iCurStorage = iStgSwTboxGeneral;
				STGM stMode = (STGM)(((stgOpenFlags & StorageOpenFlags.OpenReadOnly) == StorageOpenFlags.OpenReadOnly) ? (uint)(STGM.STGM_READ | STGM.STGM_SHARE_EXCLUSIVE) : (uint)(STGM.STGM_READWRITE | STGM.STGM_SHARE_EXCLUSIVE));
				// Document Manager may hand back no storage; then iStream stays null and the
				// method returns null.
				if (iCurStorage != null && (HRESULT_UTILITY.FAILED(iCurStorage.OpenStream(sStreamName, IntPtr.Zero, stMode, 0, out iStream)) || iStream == null)) {
					if ((stgOpenFlags & StorageOpenFlags.CreateIfNotFound) == StorageOpenFlags.CreateIfNotFound) {
						// open failed create if specified
						if (HRESULT_UTILITY.FAILED(iCurStorage.CreateStream(sStreamName, stMode, 0, 0, out iStream)) || iStream == null)
						{
							throw new DataSetLoadException(ErrorEnums.eFailedToCreateStream);
						}
					}
				}
			} else {
			theRetCode = iOpenStorage(stgOpenFlags);
			if (theRetCode != ErrorEnums.eOk)
			{
				if ((stgOpenFlags & StorageOpenFlags.ErrorIfNotFound) == StorageOpenFlags.ErrorIfNotFound)
				{
					throw new DataSetLoadException(theRetCode);
				}
				return null;
			}
			IStorage iCurStorage = bOpenInRoot ? iStgRoot : iStgSwTboxGeneral;
			if (iCurStorage == null)
			{
				throw new DataSetLoadException(ErrorEnums.eFailedToOpenStorage);
			}
			STGM stMode = (STGM)(((stgOpenFlags & StorageOpenFlags.OpenReadOnly) == StorageOpenFlags.OpenReadOnly) ? (uint)(STGM.STGM_READ | STGM.STGM_SHARE_EXCLUSIVE) : (uint)(STGM.STGM_READWRITE | STGM.STGM_SHARE_EXCLUSIVE));
			if (HRESULT_UTILITY.FAILED(iCurStorage.OpenStream(sStreamName, IntPtr.Zero, stMode, 0, out iStream)) || iStream == null)
			{
				if ((stgOpenFlags & StorageOpenFlags.CreateIfNotFound) == StorageOpenFlags.CreateIfNotFound)
				{
					// open failed create if specified
					if (HRESULT_UTILITY.FAILED(iCurStorage.CreateStream(sStreamName, stMode, 0, 0, out iStream)) || iStream == null)
					{
						throw new DataSetLoadException(ErrorEnums.eFailedToCreateStream);
					}
				}
			}
			}
			}
			return iStream;
		}

		/// <summary>
		/// Fetches swTboxGeneral from the document of the same path that is open in a running
		/// application, writable unless OpenReadOnly is set. It keeps iModDoc and iModDocExt so
		/// that Dispose can save and release the store. It returns eFailedToOpenStorage when no
		/// application, document or storage is found.
		/// </summary>
		private ErrorEnums iOpenStorageInSW(StorageOpenFlags stgOpenFlags)
		{
			try
			{
				 SolidWorks.Interop.sldworks.ISldWorks swApp = null;
				try {
				swApp = Marshal.GetActiveObject("SldWorks.Application") as SolidWorks.Interop.sldworks.ISldWorks;
				} catch (Exception) {
				return ErrorEnums.eFailedToOpenStorage;
				}
				if (swApp != null)
				{
					iModDoc = swApp.GetOpenDocumentByName(iFilename) as SolidWorks.Interop.sldworks.IModelDoc2;
					if (iModDoc != null)
					{
						iModDocExt = iModDoc.Extension;
						if (iModDocExt != null)
						{
							// Each successful call replaces the cached storage, so the old
							// reference is released first.
							if (iStgSwTboxGeneral != null)
							{
								ComObjectUtil.ReleaseComObject(iStgSwTboxGeneral);
								iStgSwTboxGeneral = null;
							}
							bool bReadOnly = (stgOpenFlags & StorageOpenFlags.OpenReadOnly) == StorageOpenFlags.OpenReadOnly;
							iStgSwTboxGeneral = iModDocExt.IGet3rdPartyStorageStore("swTboxGeneral", !bReadOnly) as IStorage;
						}
					}
					ComObjectUtil.ReleaseComObject(swApp);
				}
				if (iStgSwTboxGeneral == null)
				{
					return ErrorEnums.eFailedToOpenStorage;
				}
			}
			catch (Exception exc)
			{
				iErrorMsg = exc.Message;
				return ErrorEnums.eExceptionCaught;
			}
			return ErrorEnums.eOk;
		}

		/// <summary>
		/// True only when the dataset stream can be opened. The opened document or storage stays
		/// cached until a read or Dispose releases it.
		/// </summary>
		public bool HasToolboxStorage()
		{
			try
			{
				IStream theStream = iOpenStream("swTboxDataset", StorageOpenFlags.OpenReadOnly | StorageOpenFlags.ErrorIfNotFound, false, false);
				if (theStream == null)
				{
					return false;
				}
				// Dont' need the stream
				 ComObjectUtil.ReleaseComObject(theStream);
			}
			catch (DataSetLoadException dlsex)
			{
				iErrorMsg = dlsex.Message;
				return false;
			}
			return true;
		}

		private ErrorEnums iOpenZipFileStorateStream(StorageOpenFlags stgOpenFlags)
		{
			if (iStgSwTboxGeneral != null)
			{
				return ErrorEnums.eOk;
			}
			return ErrorEnums.eOk;
		}
		/// <summary>
		/// Opens the part through Document Manager, read-only if OpenReadOnly is set, and asks for
		/// swTboxGeneral with write access when writeFlag is true. The open document is kept in
		/// iOpenDmDoc for later release or save. A cached storage short-circuits the whole call.
		/// </summary>
		private ErrorEnums iOpenZipFileStorage(StorageOpenFlags stgOpenFlags, bool writeFlag)
		{
			//Open the storage in the zip
			if (iStgSwTboxGeneral != null)
				{
				return ErrorEnums.eOk;
				}


			ErrorEnums theRetCode = ErrorEnums.eOk;

			bool bReadOnly = (stgOpenFlags & StorageOpenFlags.OpenReadOnly) == StorageOpenFlags.OpenReadOnly;

			try
				{
				if (pDocManagerApp == null) {
				 pDocManagerApp = new SwDMClassFactoryClass().GetApplication(SwVersion.SwDocumentManagerLicenseKey());
				}
				if (pDocManagerApp != null)
				{
					SwDmDocumentOpenError nRetVal;
				  ISwDMDocument docf = pDocManagerApp.GetDocument(iFilename, SwDmDocumentType.swDmDocumentPart, bReadOnly, out nRetVal);

					if (docf == null) {
				return ErrorEnums.eErrorFailedToOpenDocumentWithDocumentManager;
				}

				ISwDMDocument2 d = (ISwDMDocument2)docf;
				int testVer = d.GetVersion();

				ISwDMDocument19 pDMDoc = (ISwDMDocument19)docf;

				iOpenDmDoc = pDMDoc;

				iStgSwTboxGeneral = pDMDoc.Get3rdPartyStorageStore("swTboxGeneral", writeFlag) as IStorage;
				}
				}
				catch (Exception e)
			{
				iErrorMsg = e.Message;
				theRetCode = ErrorEnums.eErrorFailedToOpenDocumentWithDocumentManager;
			}
			return theRetCode;
		}

		/// <summary>
		/// Opens the file as OLE structured storage and walks root, then ThirdPtyStore, then
		/// swTboxGeneral, creating the two inner storages when CreateIfNotFound is set. Root and
		/// ThirdPtyStore are cached and reused on later calls.
		/// </summary>
		private ErrorEnums iOpenFileStorage(StorageOpenFlags stgOpenFlags)
		{
			if (iStgSwTboxGeneral != null)
				{
				return ErrorEnums.eOk;
				}

			ErrorEnums theRetCode = ErrorEnums.eOk;
			// Read-only opens of the root use STGM_PRIORITY, while the inner storages use
			// exclusive read; writes use exclusive read-write at every level.
			STGM stModeRoot = (STGM)(((stgOpenFlags & StorageOpenFlags.OpenReadOnly) == StorageOpenFlags.OpenReadOnly) ? (uint)STGM.STGM_PRIORITY : (uint)(STGM.STGM_READWRITE | STGM.STGM_SHARE_EXCLUSIVE));
			STGM stModeNonRoot = (STGM)(((stgOpenFlags & StorageOpenFlags.OpenReadOnly) == StorageOpenFlags.OpenReadOnly) ? (uint)(STGM.STGM_READ | STGM.STGM_SHARE_EXCLUSIVE) : (uint)(STGM.STGM_READWRITE | STGM.STGM_SHARE_EXCLUSIVE));

			try
			{
				if (iStgRoot == null)
				{
					if (HRESULT_UTILITY.FAILED(Ole32.StgOpenStorage(iFilename, null, stModeRoot, null, 0, out iStgRoot)) || iStgRoot == null)
					{
						return ErrorEnums.eFailedToOpenStorage;
					}
				}
				if (iStgThirdPtyStore == null)
				{
					if (HRESULT_UTILITY.FAILED(iStgRoot.OpenStorage("ThirdPtyStore", null, stModeNonRoot, null, 0, out iStgThirdPtyStore)) || iStgThirdPtyStore == null)
					{
						if ((stgOpenFlags & StorageOpenFlags.CreateIfNotFound) == StorageOpenFlags.CreateIfNotFound)
						{
							if (HRESULT_UTILITY.FAILED(iStgRoot.CreateStorage("ThirdPtyStore", stModeNonRoot, 0, 0, out iStgThirdPtyStore)) || iStgThirdPtyStore == null)
							{
								return ErrorEnums.eFailedToCreateStorage;
							}
						}
						else
						{
							return ErrorEnums.eFailedToOpenStorage;
						}
					}
				}
				if (HRESULT_UTILITY.FAILED(iStgThirdPtyStore.OpenStorage("swTboxGeneral", null, stModeNonRoot, null, 0, out iStgSwTboxGeneral)))
				{
					if ((stgOpenFlags & StorageOpenFlags.CreateIfNotFound) == StorageOpenFlags.CreateIfNotFound)
					{
						if (HRESULT_UTILITY.FAILED(iStgThirdPtyStore.CreateStorage("swTboxGeneral", stModeNonRoot, 0, 0, out iStgSwTboxGeneral)) || iStgSwTboxGeneral == null)
						{
							theRetCode = ErrorEnums.eFailedToCreateStorage;
						}
					}
					else
					{
						theRetCode = ErrorEnums.eStorageNotFound;
					}
				}
			}
			catch (Exception exc)
			{
				iErrorMsg = exc.Message;
			}

			return theRetCode;
		}

		private ErrorEnums iSaveZipFile()
		{
			try
			{
				if(iOpenDmDoc != null)
				{
				if(iOpenDmDoc.Save() != SwDmDocumentSaveError.swDmDocumentSaveErrorNone)
					{
					return ErrorEnums.eFailedToSaveFile;
					}
				}
			}
			catch (Exception exc)
			{
				iErrorMsg = exc.Message;
				return ErrorEnums.eFailedToSaveFile;
			}
			return ErrorEnums.eOk;
		}


		/// <summary>
		/// SetSaveFlag marks the model as modified before Save3, so the save writes the storage
		/// changes.
		/// </summary>
		private ErrorEnums iSaveFile()
		{
			try
			{
				if(iModDoc != null)
				{
					int Errors = 0;
					int Warnings = 0;

					iModDoc.SetSaveFlag();
					if(iModDoc.Save3(1, ref Errors, ref Warnings) == false)
						{
						return ErrorEnums.eFailedToSaveFile;
						}
				}
			}
			catch (Exception exc)
			{
				iErrorMsg = exc.Message;
				return ErrorEnums.eFailedToSaveFile;
			}
			return ErrorEnums.eOk;
		}

		/// <summary>
		/// When set, iOpenStream skips the running application and goes straight to Document
		/// Manager or file storage.
		/// </summary>
		public void setInitToolboxLibFlag(bool initFlag)
		{
			iInitToolboxLibrary = initFlag;
		}

		public string ErrorMessage { get { return iErrorMsg; } }

		#region local variables
		private string iErrorMsg;
		string iFilename;
		IStorage iStgRoot;
		IStorage iStgThirdPtyStore;
		/// <summary>
		/// The storage that every stream open uses, shared by the app, Document Manager and file
		/// paths; its presence makes the open helpers return early.
		/// </summary>
		IStorage iStgSwTboxGeneral;
		SolidWorks.Interop.sldworks.IModelDocExtension iModDocExt;
		SolidWorks.Interop.sldworks.IModelDoc2 iModDoc;
		/// <summary>
		/// Set by any successful write; Dispose saves only when it is true.
		/// </summary>
		bool iDirty;
		/// <summary>
		/// The document opened by iOpenZipFileStorage. Reads close it at once, while writes leave
		/// it open for saving in Dispose.
		/// </summary>
		ISwDMDocument19 iOpenDmDoc = null;
		swdocumentmgr.ISwDMApplication pDocManagerApp;
		swdocumentmgr.ISwDMDocument pDmDoc;
		bool iInitToolboxLibrary = false;
		/// <summary>
		/// True when the Document Manager instance came from outside; Dispose then leaves it for
		/// its owner to release.
		/// </summary>
		private bool doNotRelaseDocManager;
		#endregion

		#region IDisposable implementation

		/// <summary>
		/// Saves through both the application and Document Manager handles when dirty, then
		/// releases the stores, closes documents and releases storages. The Document Manager
		/// instance is released last, and only when this object created it.
		/// </summary>
		public void Dispose()
		{
			// Save the file
			if (iDirty)
			{
				iSaveFile();
			}
			// Save the zipfile to promote changes
			if (iDirty)
			{
				iSaveZipFile();
			}
			if (iModDocExt != null)
			{
				iModDocExt.IRelease3rdPartyStorageStore("swTboxGeneral");
				ComObjectUtil.ReleaseComObject(iModDocExt);
			}

			if (iModDoc != null)
			{
				ComObjectUtil.ReleaseComObject(iModDoc);
			}
			if (iOpenDmDoc != null)
			{
				iOpenDmDoc.CloseDoc();
				ComObjectUtil.ReleaseComObject(iOpenDmDoc);
			}
			if (pDmDoc != null)
			{
				pDmDoc.CloseDoc();
				ComObjectUtil.ReleaseComObject(pDmDoc);
				pDmDoc = null;
			}
			if (iStgRoot != null)
			{
				iReleaseIStorageObject(iStgRoot);
				ComObjectUtil.ReleaseComObject(iStgRoot);
			}
			if (iStgThirdPtyStore != null)
			{
				iReleaseIStorageObject(iStgThirdPtyStore);
				ComObjectUtil.ReleaseComObject(iStgThirdPtyStore);
			}

			if (iStgSwTboxGeneral != null)
			{
				iReleaseIStorageObject(iStgSwTboxGeneral);
				ComObjectUtil.ReleaseComObject(iStgSwTboxGeneral);
			}
			if (pDocManagerApp != null && !doNotRelaseDocManager)
			{
				ComObjectUtil.ReleaseComObject(pDocManagerApp);
			}
		}

		private void iReleaseIStorageObject(IStorage stgToRelease)
		{
		}
		#endregion
	}

	/// <summary>
	/// Clears the file's read-only attribute on construction and sets it again on Dispose,
	/// notifying an attached PDM driver and any running application that has the document open.
	/// </summary>
	public class MakeFileWritable : IDisposable
	{
	protected sldtoolboxconfigureaddin.tbcSwBrowserDllPdmDriver m_pdmDriver;
	public void getdriver()
	{
		if (m_pdmDriver == null)
		{
			m_pdmDriver = sldtoolboxconfigureaddin.tbcSwBrowserDllPdmDriver.GetInstance();
		}
	}
		/// <summary>
		/// The outcome of making the file writable is kept in ErrorState rather than thrown.
		/// </summary>
		public MakeFileWritable(string sFilename)
		{
			iFilename = sFilename;
			iErrorState = iSetFileWritable(true);
		}

		#region IDisposable implementation

		/// <summary>
		/// The isDisposed guard makes repeat calls harmless. The read-only attribute is set whether
		/// or not the file had it before construction.
		/// </summary>
		public void Dispose()
		{
			if (!isDisposed)
			{
				isDisposed = true;
				iSetFileWritable(false);
			}
		}

		private bool isDisposed;

		#endregion
		/// <summary>
		/// Static, so once reaching the running application throws, every instance in the process
		/// stops trying.
		/// </summary>
		public static bool iSwAvailable = true;
		#region local variables
		ErrorEnums iErrorState;
		string iFilename;
		#endregion

		public ErrorEnums ErrorState { get { return iErrorState; } }

		/// <summary>
		/// Brackets the attribute change with before- and after-write notifications when the PDM
		/// driver is attached. For example, attributes Archive|ReadOnly with bWritable true become
		/// Archive. Failures of the running-application step are absorbed, while any other
		/// exception returns eFailedToSetReadOnlyState.
		/// </summary>
		public ErrorEnums iSetFileWritable(bool bWritable)
		{
			try
			{
				getdriver();
				if (m_pdmDriver.Attached)
				{
					m_pdmDriver.BeforeWritingToDocumentNotify(iFilename);
				}


				FileAttributes theAtts = System.IO.File.GetAttributes(iFilename);
				bool isReadOnly = ((theAtts & FileAttributes.ReadOnly) > 0) ? true : false;
				if (isReadOnly && bWritable != false)
				{
					File.SetAttributes(iFilename, (theAtts & (~FileAttributes.ReadOnly)));
				}
				else if (!isReadOnly && !bWritable)
				{
					File.SetAttributes(iFilename, theAtts | FileAttributes.ReadOnly);
				}

				try {
				if (iSwAvailable)
					{
					object disp = System.Runtime.InteropServices.Marshal.GetActiveObject("SldWorks.Application");

						SolidWorks.Interop.sldworks.IModelDoc2 swDocOpened =
							(disp as SolidWorks.Interop.sldworks.ISldWorks).
								GetOpenDocumentByName(iFilename) as SolidWorks.Interop.sldworks.IModelDoc2;
						if(swDocOpened != null)
							{
							// Keeps the open document's read-only state in the application in step
							// with the file attribute.
							swDocOpened.SetReadOnlyState(!bWritable);
							}
					}
					} catch (Exception) {
					iSwAvailable = false;
					}
				if (m_pdmDriver.Attached)
					{
					m_pdmDriver.AfterWritingToDocumentNotify(iFilename);
					}
			}
			catch (Exception)
			{
				return ErrorEnums.eFailedToSetReadOnlyState;
			}
			return ErrorEnums.eOk;
		}
	}
}
