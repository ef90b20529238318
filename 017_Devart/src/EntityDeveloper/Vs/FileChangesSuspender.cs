/*
 * Mutes Visual Studio's file-change notifications for a document while it is written from outside
 * the editor, then reloads the document and turns the notifications back on. Suspend finds the
 * open document in the running document table, ignores the file in IVsFileChangeEx, and also
 * ignores changes on its doc data when that supports it. Resume undoes both steps for the same
 * file name. Calls must come in Suspend/Resume pairs per file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using EntityDeveloper;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.EntityDeveloper.Vs
{
  internal class FileChangesSuspender
  {
    /// <summary>
    /// These hold the doc data and its change control from the latest Suspend or Resume. Resume
    /// overwrites them from persistDocDatas for the file it is given.
    /// </summary>
    IVsDocDataFileChangeControl docDataFileChangeControl;
    IVsRunningDocumentTable runningDocumentTable;
    IVsFileChangeEx fileChangeEx;
    IVsPersistDocData persistDocData;

    /// <summary>
    /// Files whose notifications are currently ignored. Resume acts only on names listed here.
    /// </summary>
    List<string> suspendedFiles = new List<string>();

    /// <summary>
    /// Doc data of each suspended file, so Resume reloads the document it is given.
    /// </summary>
    Dictionary<string, IVsPersistDocData> persistDocDatas = new Dictionary<string, IVsPersistDocData>();

    public FileChangesSuspender(IVsRunningDocumentTable runningDocumentTable, IVsFileChangeEx fileChangeEx)
    {
      this.runningDocumentTable = runningDocumentTable;
      this.fileChangeEx = fileChangeEx;
    }

    /// <summary>
    /// Suspension is not counted: a second Suspend for a file already listed returns at once, so
    /// the first Resume ends the suspension.
    /// </summary>
    public void Suspend(string fileName)
    {
      if (this.suspendedFiles.Contains(fileName))
        return;

      IntPtr docData = IntPtr.Zero;
      try
      {
        // Without a running document table, or when the document is not open (zero cookie or no
        // doc data), nothing is recorded, and a later Resume for the file does nothing.
        if (this.runningDocumentTable == null)
          return;
        IVsHierarchy hierarchy;
        uint itemid;
        uint cookie;
        ErrorHandler.ThrowOnFailure(this.runningDocumentTable.FindAndLockDocument(0U, fileName,
          out hierarchy, out itemid, out docData, out cookie));
        if (cookie == 0U || docData == IntPtr.Zero)
          return;

        // Suspend VS notifications about changes in this file
        if (this.fileChangeEx != null)
        {
          // The file is recorded only when IVsFileChangeEx is available. A failing HRESULT from
          // IgnoreFile or IgnoreFileChanges throws, and only InvalidCastException is caught here.
          this.suspendedFiles.Add(fileName);
          ErrorHandler.ThrowOnFailure(this.fileChangeEx.IgnoreFile(0, fileName, -1));

          // Try to find IVsDocDataFileChangeControl and suspend it too
          if (docData != System.IntPtr.Zero)
          {
            // Wraps the IUnknown pointer from FindAndLockDocument as a managed object. The pointer
            // itself is still released in finally.
            object obj = Marshal.GetObjectForIUnknown(docData);
            if (obj is IVsPersistDocData)
            {
              // Doc data is kept per file so Resume reloads the document it is given.
              this.persistDocData = obj as IVsPersistDocData;
              this.persistDocDatas[fileName] = this.persistDocData;
              if (this.persistDocData is IVsDocDataFileChangeControl)
              {
                this.docDataFileChangeControl = this.persistDocData as IVsDocDataFileChangeControl;
                if (this.docDataFileChangeControl != null)
                  ErrorHandler.ThrowOnFailure(this.docDataFileChangeControl.IgnoreFileChanges(1));
              }
            }
          }
        }
      }
      catch (System.InvalidCastException ex)
      {
        // No such document
        Trace.WriteLine("Exception" + ex.Message);
      }
      finally
      {
        // Release the reference that was added by FindAndLockDocument.
        if (docData != System.IntPtr.Zero)
          System.Runtime.InteropServices.Marshal.Release(docData);
      }
    }

    /// <summary>
    /// Resume runs only for files recorded by Suspend and only when IVsFileChangeEx is available.
    /// </summary>
    public void Resume(string fileName)
    {
      if (!this.suspendedFiles.Contains(fileName))
        return;
      if (this.fileChangeEx != null)
      {
        IVsPersistDocData fileDocData;
        if (this.persistDocDatas.TryGetValue(fileName, out fileDocData))
        {
          this.persistDocData = fileDocData;
          this.docDataFileChangeControl = fileDocData as IVsDocDataFileChangeControl;
        }
        // The document is reloaded while the file is still ignored, so the editor takes the new
        // disk content before change notifications are switched back on.
        this.persistDocData.ReloadDocData(1);

        // Passing 0 stops ignoring the file. The entry is then dropped from both collections, so a
        // repeated Resume returns early.
        ErrorHandler.ThrowOnFailure(this.fileChangeEx.IgnoreFile(0, fileName, 0));
        this.suspendedFiles.Remove(fileName);
        this.persistDocDatas.Remove(fileName);
        if (this.docDataFileChangeControl != null)
          ErrorHandler.ThrowOnFailure(this.docDataFileChangeControl.IgnoreFileChanges(0));
      }
    }
  }
}
