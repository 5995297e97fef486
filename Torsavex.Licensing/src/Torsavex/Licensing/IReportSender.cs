/*
 * Sends a Report and returns a bool result, with events declared for before and after sending.
 */
using System;

namespace Torsavex.Licensing {
  public interface IReportSender {

    event EventHandler<BeforeSendReportEventArgs> BeforeSendReport;
    event EventHandler<AfterSendReportEventArgs> AfterSendReport;
    bool Send(Report report);

  }
}
