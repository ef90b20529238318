/*
 * Asks Visual Studio's query-edit/query-save service whether files may be saved or modified. When
 * the service is unavailable, both checks allow the operation. Otherwise only a successful call
 * with an explicit OK result allows it.
 */
using System;
using EntityDeveloper.SourceControl;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using EntityDeveloper;

namespace Devart.EntityDeveloper.Vs {
  public class VsRequestHandler : IRequestHandler {
    private IServiceProvider provider;

    public VsRequestHandler(IServiceProvider provider) {
      this.provider = provider;
    }

    private IVsQueryEditQuerySave2 QueryEditQuerySave {
      get {
        // Fetched from the provider on each access, so the null check and the call below each
        // perform their own lookup.
        return (IVsQueryEditQuerySave2)provider.GetService(typeof(SVsQueryEditQuerySave));
      }
    }

    #region IRequestHandler Members

    bool IRequestHandler.CanSave(string[] files) {
      if(QueryEditQuerySave == null)
        return true;

      uint result;
      // A failed HRESULT or any result other than QSR_SaveOK denies the save.
      if(ErrorHandler.Succeeded(QueryEditQuerySave.QuerySaveFiles(0, files.Length, files, null, null, out result)) && result == (uint)tagVSQuerySaveResult.QSR_SaveOK)
        return true;

      return false;
    }

    bool IRequestHandler.CanModify(string[] files) {
      if(QueryEditQuerySave == null)
        return true;

      uint result, outFlags;
      // The out flags are ignored; only a successful call returning QER_EditOK permits the edit.
      if(ErrorHandler.Succeeded(QueryEditQuerySave.QueryEditFiles(0, files.Length, files, null, null, out result, out outFlags)) && result == (uint)tagVSQueryEditResult.QER_EditOK)
        return true;

      return false;
    }

    #endregion IRequestHandler Members
  }
}
