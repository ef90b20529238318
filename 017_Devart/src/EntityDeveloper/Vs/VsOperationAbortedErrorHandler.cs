/*
 * Singleton error handler that silences OperationAbortException: such exceptions are suppressed
 * and not treated as message exceptions. Every other exception counts as a message exception but
 * is shown only when it is an EDApplicationException. It adds no report text or product info,
 * marks nothing fatal, tracks no controls and uses the exception's own Message.
 */
using System;
using System.Text;
using System.Windows.Forms;

using Devart.Shell;
using EntityDeveloper;

namespace Devart.EntityDeveloper.Vs
{
  internal class VsOperationAbortedErrorHandler : Devart.Shell.IErrorHandler
  {
    public static readonly VsOperationAbortedErrorHandler Instance = new VsOperationAbortedErrorHandler();

    private VsOperationAbortedErrorHandler()
    {
    }

    #region IErrorHandler Members
    public void AddErrorReportText(ErrorReportInfoType contentType, System.Text.StringBuilder text, object sender, Exception ex, IProductInfo productInfo)
    {
    }
    public IProductInfo GetProductInfo(object sender, Exception ex)
    {
      return null;
    }
    public bool IsFatalException(object sender, Exception ex)
    {
      return false;
    }
    public bool IsMessageException(object sender, Exception ex)
    {
      return !(ex is OperationAbortException);
    }
    public bool ShouldShowMessageException(object sender, Exception ex)
    {
      return ex is EDApplicationException;
    }
    public bool ShouldSuppressException(object sender, Exception ex)
    {
      return ex is OperationAbortException;
    }
    public bool ShouldTrackMessages(System.Windows.Forms.Control control)
    {
      return false;
    }
    public string GetCustomMessage(Exception e)
    {
      return e.Message;
    }
    #endregion
  }
}
